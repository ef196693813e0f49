using System;
using System.Drawing;
using System.IO;
using System.Threading;
using JalsaRex;
using Xunit;

public class RasterizerTests
{
    const string Chrome = "/usr/bin/chromium";
    // The caller's part: loadWidget draws a canvas of the parcel's size.
    const string BaseHtml = "<html><body style='margin:0'><script>function loadWidget(p) { var c = document.createElement('canvas');"
        + " c.width = p.w; c.height = p.h; var g = c.getContext('2d'); g.fillStyle = p.color; g.fillRect(0, 0, p.w, p.h);"
        + " document.body.innerHTML = ''; document.body.appendChild(c); }</script></body></html>";

    static int[] PngSize(byte[] b) => new[] { (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23] };

    [Fact]
    public void RendersTwoWidgetsThroughThePool()
    {
        string file = Path.Combine(Path.GetTempPath(), "jalsarex-" + Guid.NewGuid() + ".png");
        using (var r = new PuppeteerRasterizer(BaseHtml, Chrome, 1, 60))
        {
            r.SaveImage(file, "{\"w\":320,\"h\":200,\"color\":\"red\"}", 320, 200);
            byte[] png = File.ReadAllBytes(file);
            File.Delete(file);
            Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(png, 1, 3));
            Assert.Equal(new[] { 320, 200 }, PngSize(png));
            // The one page went back to the pool, so a second widget renders on it.
            using (Bitmap b = r.GetImage("{\"w\":150,\"h\":90,\"color\":\"blue\"}", 150, 90))
            {
                Assert.Equal(new[] { 150, 90 }, new[] { b.Width, b.Height });
                Assert.Equal(Color.FromArgb(255, 0, 0, 255), b.GetPixel(10, 10));
            }
            Assert.Empty(r.Exceptions);
        }
    }

    [Fact]
    public void PageErrorInBaseHtmlFailsTheNextRasterize()
    {
        using (var r = new PuppeteerRasterizer(BaseHtml + "<script>throw new Error('bad base')</script>", Chrome, 1, 60))
        {
            for (int i = 0; i < 600 && r.Exceptions.Count == 0; i++) Thread.Sleep(100);
            Assert.Contains("bad base", Assert.Single(r.Exceptions).Message);
            var e = Assert.Throws<AggregateException>(() => r.GetImage("{\"w\":10,\"h\":10,\"color\":\"red\"}", 10, 10));
            Assert.Same(r.Exceptions[0], e.InnerException);
        }
    }

    [Fact]
    public void AWidgetThatFailsLeavesItsPageInThePool()
    {
        using (var r = new PuppeteerRasterizer(BaseHtml, Chrome, 1, 60))
        {
            // loadWidget cannot read a null parcel.
            Assert.Throws<AggregateException>(() => r.GetImage("null", 10, 10));
            using (Bitmap b = r.GetImage("{\"w\":10,\"h\":10,\"color\":\"red\"}", 10, 10))
            {
                Assert.Equal(10, b.Width);
            }
        }
    }

    [Fact]
    public void LoweringMaxBrowsersLetsRunningWidgetsFinish()
    {
        string slow = BaseHtml.Replace("function loadWidget(p) {", "async function loadWidget(p) { await new Promise(f => setTimeout(f, 3000));");
        string red = "{\"w\":10,\"h\":10,\"color\":\"red\"}";
        using (var r = new PuppeteerRasterizer(slow, Chrome, 2, 60))
        {
            r.GetImage(red, 10, 10).Dispose();
            // Both pages are busy when the maximum drops.
            var t1 = System.Threading.Tasks.Task.Run(() => r.GetImage(red, 10, 10));
            var t2 = System.Threading.Tasks.Task.Run(() => r.GetImage(red, 10, 10));
            Thread.Sleep(1000);
            r.MaxBrowsers = 1;
            Assert.Equal(10, t1.Result.Width);
            Assert.Equal(10, t2.Result.Width);
        }
    }
}
