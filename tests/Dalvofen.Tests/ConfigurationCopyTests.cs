using System.Linq;
using Dalvofen.Client.Views;
using Xunit;

namespace Dalvofen.Tests
{
    /// <summary>The client's configuration text parser, compiled in from the client's source.</summary>
    public class ConfigurationCopyTests
    {
        static readonly string[] Keys =
        {
            "指拨模式", "启动模式", "停机时间", "限速值", "下降速度", "前飞", "后飞", "限流", "温度预警", "温度保护", "码表",
            "轮胎周长", "系列号", "ECO增益", "ECO加速", "NORM增益", "NORM加速", "SPORT增益", "SPORT加速", "TURBO增益",
            "TURBO加速", "SMART增益", "SMART加速", "车速级数", "踏频启动", "速度信号来源", "周长微调", "低压保护", "推行限速",
            "推行转速", "横滚角零偏", "俯仰角零偏", "姿态传感器", "尾灯模式", "前灯电压", "尾灯电压", "额定功率", "额定转速",
            "定子电阻", "定子Lq", "定子Ld", "反电动势", "额定电压",
        };

        [Fact]
        public void Generate_ReadsAWindowsTextWithoutItsLineBreaks()
        {
            var text = "型号,DV-C100\r\n软件属性,A12-B7\r\n" + string.Concat(Keys.Select((k, i) => $"{k},{i + 1}\r\n"));
            var info = ConfigurationCopyModel.Generate(text);
            Assert.Equal(("DV-C100", "A12", "B7"), (info.Model, info.CustomerID, info.BikeID));
            Assert.Equal(new byte[] { 37, 0, 38, 0, 39, 0, 40, 0, 41, 0, 42, 0, 43 }, info.MotorParams);
        }
    }
}
