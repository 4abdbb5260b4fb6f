/*
 * Holds process-wide state for the core library: the config file path, the selected motor type, a
 * serial-link flag, one shared Serilog logger and the current Config. The logger sends each event
 * to the debug output, to a daily file under Documents, and to MyLogSink, which formats the event
 * and raises a static event for a window to show. Config saves itself as indented JSON to
 * ConfigPath and loads itself from there.
 */
using Dalvofen.Core.Models;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using Serilog.Formatting.Display;
using Serilog.Sinks.File;
using System;
using System.IO;

namespace Dalvofen.Core
{
    public static class Global
    {
        public static string ConfigPath
        {
            get
            {
                // Rebuilt on every read with backslash separators, giving a Windows-style path
                // that Save and Load both use.
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\Dalvofen\\Core\\config.json";
            }
        }
        public static MotorType MotorType
        {
            get => _motorType; 
            // Logs at Warning level on every assignment, even when the new value equals the old
            // one.
            set 
            { 
                _motorType = value;
                Log.Warning($"当前电机为{value}");
            }
        }
        static MotorType _motorType = MotorType.Dalvofen_Classic;
        /// <summary>
        /// volatile so that a write from one thread is visible to reads on other threads.
        /// </summary>
        public static volatile bool IsSerialPortLinked = false;
        /// <summary>
        /// Verbose lets every event reach the debug and window sinks. The file sink keeps only
        /// Information and above, rolls daily, retains 31 files and caps each file at 1 GiB; since
        /// size rolling is off, events past the cap are dropped until the next day's file.
        /// </summary>
        public static Serilog.Core.Logger Log { get; set; } = new LoggerConfiguration()
            .MinimumLevel.Verbose()
            .WriteTo.Debug(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
            .WriteTo.MySink()
            .WriteTo.File(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\Dalvofen\\Core\\logs.txt",
            restrictedToMinimumLevel: LogEventLevel.Information,
            rollOnFileSizeLimit: false,
            outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
            retainedFileCountLimit: 31,
            rollingInterval: RollingInterval.Day,
            fileSizeLimitBytes: 1_073_741_824)
            .CreateLogger();
        public static Config Config { get; set; } = new Config();
    }
    
    public class Config
    {
        public string Language { get; set; } = "EN";
        public string Theme { get; set; } = "#3071B9";
        public string SavedLoginInfo { get; set; }
        public bool DriverInstalled { get; set; }
        public void Save()
        {
            string s = JsonConvert.SerializeObject(this, Formatting.Indented);
            File.WriteAllText(Global.ConfigPath, s);
        }

        /// <summary>
        /// Properties missing from the JSON keep their initializer values. With no file, a default
        /// Config is returned and nothing is written.
        /// </summary>
        public static Config Load()
        {
            if(File.Exists(Global.ConfigPath))
            {
                return JsonConvert.DeserializeObject<Config>(File.ReadAllText(Global.ConfigPath));
            }
            else
            {
                return new Config();
            }
        }
    }

    public class MyLogSink : Serilog.Core.ILogEventSink
    {
        public static event Action<string> LogToWindowEvent;
        readonly IFormatProvider _formatProvider;
        readonly string outputTemplate;
        MessageTemplateTextFormatter _formatter;

        public MyLogSink(IFormatProvider formatProvider, string outputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
        {
            _formatProvider = formatProvider;
            this.outputTemplate = outputTemplate;
            _formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);
        }

        /// <summary>
        /// Runs on whichever thread logged the event. With no subscriber, the formatted text is
        /// discarded.
        /// </summary>
        public void Emit(LogEvent logEvent)
        {
            
            using var sw = new StringWriter();
            _formatter.Format(logEvent, sw);
            LogToWindowEvent?.Invoke(sw.ToString());
        }
    }
    
    public static class MySinkExtensions
    {
        public static LoggerConfiguration MySink(this Serilog.Configuration.LoggerSinkConfiguration loggerConfiguration, IFormatProvider formatProvider = null)
        {
            MyLogSink sink = new MyLogSink(formatProvider);
            return loggerConfiguration.Sink(sink);
        }
    }
}
