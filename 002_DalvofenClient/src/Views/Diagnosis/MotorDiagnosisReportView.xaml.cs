/*
 * Fills a motor diagnosis report from cycling history, motor details and a list of fault flags,
 * and shows either a no-fault panel or one entry per flagged fault. The export handler hides the
 * clicked button, snapshots the report area as a PNG, then restores the button. It wraps that PNG
 * in a single-page PDF through ConvertPngMemoryStreamToPdf and writes the PDF to a path the user
 * picks.
 */
using Dalvofen.Core.Models;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SerialPortNameSpace.Models;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Media;
using CommonSerivces;
using System;

namespace Dalvofen.Client.Views.Diagnosis;

/// <summary>
/// MotorDiagnosisReportView.xaml 的交互逻辑
/// </summary>
public partial class MotorDiagnosisReportView : UserControl
{
    /// <summary>
    /// When any flag is true, isFault must hold at least seven entries, read by position in the
    /// order of the assignments below.
    /// </summary>
    public MotorDiagnosisReportView(CyclingHistoryInfo history, MotorInfo info, List<bool> isFault)
    {
        InitializeComponent();
        model_box.Text = info.Model;
        sn_box.Text = info.SN;
        fw_box.Text = info.FW;
        customer_box.Text = $"{info.CustomerID}-{info.BikeID}";
        // Distances are stored in tenths of a kilometre, so 1234 becomes "123.4 km".
        odo_box.Text = (history.ODO里程 / 10d).ToString("0.0") + " km";
        odo_time_box.Text = history.ODO时间 + "min";
        trip_box.Text = (history.TRIP里程 / 10d).ToString("0.0") + " km";
        trip_time_box.Text = history.TRIP时间 + " min";
        account.Text = LoginService.UserData.userName;
        date.Text = DateTime.Now.ToString("yyyy-MM-dd");
        // This timestamp doubles as the report number and the default file name in the save
        // dialog.
        Report_Box.Text = DateTime.Now.ToString("yyyyMMddHHmmss");
        // No fault at all shows the good panel; an empty list also takes this branch, because All
        // is true when there are no items.
        if (isFault.All(item => !item))
        {
            goodPanel.Visibility = Visibility.Visible;
            return;
        }
        faultPanel.Visibility = Visibility.Visible;
        // Each fault row is shown or collapsed on its own, so several faults can appear together.
        MOTOR_FAULT.Visibility = isFault[0] ? Visibility.Visible : Visibility.Collapsed;
        CONTROLLER_FAULT.Visibility = isFault[1] ? Visibility.Visible : Visibility.Collapsed;
        SPEED_SENSOR_FAULT.Visibility = isFault[2] ? Visibility.Visible : Visibility.Collapsed;
        TEMPERATURE_SENSOR_FAULT.Visibility = isFault[3] ? Visibility.Visible : Visibility.Collapsed;
        TORQUE_SENSOR_FAULT.Visibility = isFault[4] ? Visibility.Visible : Visibility.Collapsed;
        CADENCE_SENSOR_FAULT.Visibility = isFault[5] ? Visibility.Visible : Visibility.Collapsed;
        MOTOR_NOISE.Visibility = isFault[6] ? Visibility.Visible : Visibility.Collapsed;
    }
    private void Back_Click(object sender, RoutedEventArgs e)
    {
        MainWindow.BackToHome();
    }

    /// <summary>
    /// The clicked button is collapsed only while the snapshot is taken, so it stays out of the PDF
    /// image.
    /// </summary>
    private void Expert_to_PDF(object sender, RoutedEventArgs e)
    {
        (sender as FrameworkElement).Visibility = Visibility.Collapsed;
        // Renders root at its current width but a fixed 750-pixel height at 100 DPI, so content
        // below that height is cut off.
        RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)root.ActualWidth, 750, 100, 100, PixelFormats.Pbgra32);
        renderTargetBitmap.Render(root);
        PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
        pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
        (sender as FrameworkElement).Visibility = Visibility.Visible;
        using MemoryStream pngStream = new MemoryStream();
        pngBitmapEncoder.Save(pngStream);
        MemoryStream pdfStream = new MemoryStream();
        ConvertPngMemoryStreamToPdf(pngStream, pdfStream);
        var dialog = new SaveFileDialog();
        dialog.FileName = Report_Box.Text;
        dialog.Filter = "PDF Files (*.pdf)|*.pdf";
        // ShowDialog returns a nullable bool, and cancelling or closing the dialog writes nothing.
        if (dialog.ShowDialog() == true)
        {
            System.IO.File.WriteAllBytes(dialog.FileName, pdfStream.ToArray());
        }
    }

    /// <summary>
    /// Builds a one-page PDF whose page is sized to the PNG's pixel dimensions, with the image
    /// drawn to fill it.
    /// </summary>
    public void ConvertPngMemoryStreamToPdf(MemoryStream pngStream, MemoryStream pdfStream)
    {
        PdfDocument document = new PdfDocument();
        PdfPage page = document.AddPage();
        using (XGraphics gfx = XGraphics.FromPdfPage(page))
        {
            // Reset the position of the PNG memory stream to the beginning
            pngStream.Position = 0;

            // Load the PNG image from the memory stream
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // OnLoad makes the bitmap decode fully during EndInit, so only its pixel size is taken
            // from it.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = pngStream;
            bitmapImage.EndInit();
            var pngWidth = bitmapImage.PixelWidth;
            var pngHeight = bitmapImage.PixelHeight;
            page.Width = XUnit.FromPoint(pngWidth);  // Convert pixel to points (1 pixel = 1 point in PDFsharp)
            page.Height = XUnit.FromPoint(pngHeight);
            // The decode above read the stream to its end.
            pngStream.Position = 0;
            XImage xImage = XImage.FromStream (pngStream);
            // Draw the image on the PDF page, positioning it at (0, 0)
            gfx.DrawImage(xImage, 0, 0, pngWidth, pngHeight);
        }
        // The caller reads the result with ToArray, which copies all bytes whatever the stream's
        // position.
        document.Save(pdfStream);
    }
}
