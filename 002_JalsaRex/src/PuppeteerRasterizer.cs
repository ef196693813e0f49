/*
 * Renders widgets to bitmaps by driving a pool of headless Chrome browsers through PuppeteerSharp,
 * one page per browser. The constructor starts launching the browsers, and each loaded page enters
 * the pool through returnPage, which hands it to the oldest waiting request or pushes it onto an
 * idle stack. Rasterize borrows a page via getPage, sizes the viewport, calls the page's
 * loadWidget with the parcel, screenshots the result and returns the page. getPage replaces dead
 * browsers and waits a bounded time when no page is idle. Two static locks guard the pool and the
 * browser list, and failures from background loading are kept in Exceptions and rethrown by later
 * renders.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using PuppeteerSharp;

namespace JalsaRex
{
    public class PuppeteerRasterizer : IDisposable
    {
        /// <summary>
        /// Target browser count; the setter can leave it above the requested value when too few
        /// browsers are loaded to drop.
        /// </summary>
        private int maxBrowsers;
        private string baseHtml;
        private string chromeBin;
        private List<IBrowser> loadedBrowsers = new List<IBrowser>();
        /// <summary>
        /// Idle pages, used last-in first-out, so the most recently returned page is reused first;
        /// guarded by __lockObj.
        /// </summary>
        private Stack<PageWithConsole> availablePages = new Stack<PageWithConsole>();
        /// <summary>
        /// Callers of getPage that found no idle page, served oldest first by returnPage; a caller
        /// that timed out leaves its cancelled entry here, and returnPage skips it.
        /// </summary>
        private Queue<TaskCompletionSource<PageWithConsole>> pageWaitQueue = new Queue<TaskCompletionSource<PageWithConsole>>();
        /// <summary>
        /// Held in milliseconds, while the public property reads and writes whole seconds.
        /// </summary>
        private int maxPageRequestDelay = 60000;
        /// <summary>
        /// Collects errors from background browser loading and page setup; Rasterize and getPage
        /// rethrow the first entry, so one recorded failure makes later renders fail until the list
        /// is emptied.
        /// </summary>
        public List<Exception> Exceptions { get; private set; } = new List<Exception>();

        public PuppeteerRasterizer(string BaseHtml, string ChromeBin, int MaxBrowsers, int MaxPageRequestDelay)
        {
            if (MaxBrowsers <= 0)
            {
                throw new Exception("MaxBrowsers value must be >= 0.");
            }

            if (string.IsNullOrEmpty(ChromeBin))
            {
                throw new Exception("ChromeBin must be set.");
            }

            if (!File.Exists(ChromeBin))
            {
                throw new Exception($"'{ChromeBin}' does not appear to be valid.");
            }

            this.baseHtml = BaseHtml;
            this.chromeBin = ChromeBin;
            this.maxBrowsers = MaxBrowsers;
            // Goes through the property, so the value is taken in seconds and stored times 1000,
            // e.g. 60 becomes 60000 ms.
            this.MaxPageRequestDelay = MaxPageRequestDelay;

            // The returned task is not awaited, so the constructor returns once the first launch
            // is under way; early renders queue in getPage until a page is handed over.
            this.LoadBrowsers(this.maxBrowsers);
        }

        public void Dispose()
        {
            while (loadedBrowsers.Count > 0)
            {
                // Each close is waited on synchronously, and the front entry is removed only after
                // its close finishes.
                loadedBrowsers[0].CloseAsync().Wait();
                loadedBrowsers.RemoveAt(0);
            }
        }

        public int MaxPageRequestDelay
        {
            get
            {
                // Integer division; values set through this property are whole multiples of 1000,
                // so reading back returns exactly what was set.
                return this.maxPageRequestDelay / 1000;
            }
            set
            {
                this.maxPageRequestDelay = value * 1000;
            }
        }

        public int MaxBrowsers
        {
            get
            {
                return this.maxBrowsers;
            }
            set
            {
                int change;

                if (value == this.maxBrowsers)
                {
                    return;
                }
                else if (value <= 0)
                {
                    // Zero or negative values are ignored silently and leave the current target in
                    // place.
                    return;
                }
                else if (value > this.maxBrowsers)
                {
                    this.maxBrowsers = value;
                    // Loads only the shortfall: with 2 loaded and a new target of 5, three
                    // browsers are launched, and the setter blocks until all three have been
                    // tried.
                    this.LoadBrowsers(maxBrowsers - loadedBrowsers.Count).Wait();
                    return;
                }

                // Shrinking closes idle browsers now and busy ones when their page comes back, but
                // never more than are loaded. With 3 loaded, going from 6 to 2 leaves maxBrowsers at 3, not 2.
                // The pool lock is taken first, in the order a waiter resumed inside returnPage takes both.
                lock (__lockObj)
                {
                    lock (__browserListLockObj)
                    {
                        change = maxBrowsers - value;

                        if (loadedBrowsers.Count >= change)
                        {
                            maxBrowsers = value;
                        }
                        else
                        {
                            change = loadedBrowsers.Count;
                            maxBrowsers -= change;
                        }

                        // Idle browsers are taken from the top of the page stack; a browser whose
                        // page is still rendering stays counted here until returnPage notices the
                        // surplus.
                        while (loadedBrowsers.Count > maxBrowsers && availablePages.Count > 0)
                        {
                            IBrowser idle = availablePages.Pop().Page.Browser;
                            loadedBrowsers.Remove(idle);
                            idle.CloseAsync();
                        }
                    }
                }
                
            }
        }

        private async Task LoadBrowsers(int browsersToAdd)
        {
            // A failed launch or page load is recorded and the loop moves on, so fewer than
            // browsersToAdd browsers may end up loaded.
            for(int i=0; i < browsersToAdd; i++)
            {
                try
                {
                    IBrowser browser = await this.LoadBrowser();
                    PageWithConsole newPage = await this.LoadPageFromBrowser(browser);
                    // Pooling through returnPage lets a request already waiting in getPage take
                    // the new page at once.
                    this.returnPage(newPage);
                }
                catch(Exception e)
                {
                    this.Exceptions.Add(e);
                }
            }
        }

        private async Task<IBrowser> LoadBrowser()
        {
            IBrowser browser;

            LaunchOptions options = new LaunchOptions
            {
                Headless = true,
                Args = new string[] { "--no-sandbox"},
                ExecutablePath = chromeBin
            };

            browser = await Puppeteer.LaunchAsync(options);

            // The browser is listed before its page is loaded, so the count used by returnPage and
            // the setter includes browsers still starting up.
            lock(__browserListLockObj)
            {
                loadedBrowsers.Add(browser);
            }

            return browser;
        }

        private async Task<PageWithConsole> LoadPageFromBrowser(IBrowser browser)
        {
            IPage[] pages = await browser.PagesAsync();
            // Uses the browser's first reported tab as the single page that this browser serves.
            PageWithConsole newPage = new PageWithConsole(pages[0]);

            // General waits get 30001 ms and navigation gets 30002 ms.
            var timeOut = 30001;
            
            newPage.Page.DefaultTimeout = timeOut;

            timeOut += 1;
            newPage.Page.DefaultNavigationTimeout = timeOut;
            // The wrapper already listens for errors here, so script errors raised while loading
            // the base HTML are recorded below, yet the page is still returned for use.
            await newPage.Page.SetContentAsync(this.baseHtml);

            if (newPage.HasError)
            {
                this.Exceptions.Add(new Exception(newPage.Error));
            }
            return newPage;
        }

        private async Task<PageWithConsole> ValidatePage(PageWithConsole pageWithConsole)
        {
            // A page whose tab or browser has closed is replaced by a freshly launched browser;
            // the new page goes straight to this caller and joins the pool when the caller returns
            // it, and a launch failure propagates to the caller.
            if(pageWithConsole.Page.IsClosed || pageWithConsole.Page.Browser.IsClosed)
            {
                lock (__browserListLockObj)
                {
                    this.loadedBrowsers.Remove(pageWithConsole.Page.Browser);
                }
                pageWithConsole.Page.Browser.Dispose();
                IBrowser browser = await this.LoadBrowser();
                return await this.LoadPageFromBrowser(browser);
            }

            return pageWithConsole;
        }

        private async Task<PageWithConsole> getPage()
        {
            PageWithConsole pageWithConsole = null;
            TaskCompletionSource<PageWithConsole> pageWaiter = new TaskCompletionSource<PageWithConsole>();

            lock (__lockObj)
            {
                // The pop or the enqueue happens inside the pool lock, so returnPage cannot push a
                // page between the empty check and the enqueue and leave this caller waiting.
                if(this.availablePages.Count > 0)
                {
                    pageWithConsole = this.availablePages.Pop();
                }
                else
                {
                    this.pageWaitQueue.Enqueue(pageWaiter);
                }
            }

            if(pageWithConsole != null)
            {
                return await this.ValidatePage(pageWithConsole);
            }

            // Waits up to maxPageRequestDelay milliseconds, 60000 by default, for returnPage to
            // complete the waiter.
            await Task.WhenAny(pageWaiter.Task, Task.Delay(maxPageRequestDelay));

            if(pageWaiter.Task.IsCompleted)
            {
                return await this.ValidatePage(pageWaiter.Task.Result);
            }

            // If cancelling fails because returnPage set a result after the wait ended, that page
            // has already left the pool and must be used here rather than lost.
            if(!pageWaiter.TrySetCanceled() && pageWaiter.Task.IsCompleted)
            {
                return await this.ValidatePage(pageWaiter.Task.Result);
            }

            // A timeout that follows a loading failure reports the first recorded failure instead
            // of the generic message.
            if (Exceptions.Count > 0)
            {
                throw Exceptions[0];
            }

            throw new Exception("Unable to aquire a browser page. Ran out of time waiting for a resource to become available.");
        }

        private void returnPage(PageWithConsole pageWithConsole)
        {
            lock (__browserListLockObj)
            {
                // A page whose browser is over the current maximum is closed instead of pooled.
                if (loadedBrowsers.Count > maxBrowsers && loadedBrowsers.Remove(pageWithConsole.Page.Browser))
                {
                    pageWithConsole.Page.Browser.CloseAsync();
                    return;
                }
            }

            lock (__lockObj)
            {
                // Clearing the buffers means the next render's HasError and messages cover only
                // that render.
                pageWithConsole.Reset();
                if (this.pageWaitQueue.Count > 0)
                {
                    bool success = false;

                    do
                    {
                        // Cancelled waiters reject the result, so the loop moves on: with
                        // [timed-out A, live B] queued, A is discarded and B gets the page.
                        success = this.pageWaitQueue.Dequeue().TrySetResult(pageWithConsole);
                    }
                    while (this.pageWaitQueue.Count > 0 && !success);

                    if(!success)
                    {
                        // Every waiter in the queue had already given up, so the page goes idle
                        // instead.
                        this.availablePages.Push(pageWithConsole);
                    }
                }
                else
                {
                    this.availablePages.Push(pageWithConsole);
                }
            }
        }

        private async Task<Bitmap> Rasterize(string widgetParcel, int width, int height, double zoomFactor)
        {
            // Any recorded loading failure aborts the render before a page is borrowed.
            if(Exceptions.Count > 0)
            {
                throw Exceptions[0];
            }
            PageWithConsole pageWithConsole = await this.getPage();
            IPage page = pageWithConsole.Page;

            Stream screenShotStream;
            try
            {
                // DeviceScaleFactor scales the output pixels: 400 by 300 at zoom 2 gives an 800 by
                // 600 screenshot.
                await page.SetViewportAsync(new ViewPortOptions
                {
                    Width = width,
                    Height = height,
                    DeviceScaleFactor = zoomFactor
                });

                // The parcel must be a JSON string; awaiting the async wrapper delays the
                // screenshot until the page's loadWidget promise settles.
                await page.EvaluateFunctionAsync("async (parcel) => { await loadWidget(JSON.parse(parcel)); }", widgetParcel);

                // OmitBackground leaves transparent pixels where the page draws no background.
                screenShotStream = await page.ScreenshotStreamAsync(new ScreenshotOptions
                {
                    OmitBackground = true,
                    
                });
            }
            catch
            {
                // The page goes back to the pool on any failure so the pool does not shrink; Reset
                // in returnPage discards its partial output.
                this.returnPage(pageWithConsole);
                throw;
            }

            if(pageWithConsole.HasError)
            {
                // Combines errors and console output captured during this render alone, since the
                // last Reset.
                string msg = "stderr: " + pageWithConsole.Error + Environment.NewLine + "stdout: " + pageWithConsole.Console;
                this.returnPage(pageWithConsole);
                throw new Exception(msg);
            }

            this.returnPage(pageWithConsole);
                
            // The screenshot stream is already held, so the page can be reused before the Bitmap
            // is built.
            return new Bitmap(screenShotStream);
        }

        public void SaveImage(string filename, string widgetParcel, int width, int height, double zoomFactor = 1)
        {
            var rasterizeTask = Rasterize(widgetParcel, width, height, zoomFactor);
            // Wait blocks the calling thread, and a failed render surfaces as an
            // AggregateException wrapping the original error.
            rasterizeTask.Wait();
            if(rasterizeTask.IsFaulted)
            {
                throw rasterizeTask.Exception;                
            }
            // The bitmap is disposed once written.
            using (Bitmap image = rasterizeTask.Result)
            {
                image.Save(filename);
            }
        }

        /// <summary>
        /// The caller owns the returned Bitmap and must dispose it.
        /// </summary>
        public Bitmap GetImage(string widgetParcel, int width, int height, double zoomFactor = 1)
        {
            var rasterizeTask = Rasterize(widgetParcel, width, height, zoomFactor);
            try
            {
                rasterizeTask.Wait();
            }
            catch
            {
                if(rasterizeTask.IsFaulted)
                {
                    // Rethrows the task's AggregateException so callers see every inner failure.
                    throw rasterizeTask.Exception;
                }
                
                throw;
            }

            return rasterizeTask.Result;
        }

        /// <summary>
        /// Guards availablePages and pageWaitQueue; being static, both locks are shared by all
        /// rasterizer instances.
        /// </summary>
        private static object __lockObj = new object();
        /// <summary>
        /// Guards loadedBrowsers; returnPage releases it before taking __lockObj.
        /// </summary>
        private static object __browserListLockObj = new object();

        /// <summary>
        /// Collects console output and errors for one page between Resets, so a render can be
        /// judged failed after the fact.
        /// </summary>
        class PageWithConsole
        {
            private StringBuilder console = new StringBuilder();
            private StringBuilder error = new StringBuilder();

            public IPage Page { get; private set; }

            public bool HasMessage { get; private set; }
            public bool HasError { get; private set; }

            public PageWithConsole(IPage page)
            {
                this.Page = page;

                this.Page.Console += LogToConsole;
                this.Page.PageError += this.PageError;
                // Error is Chrome's page-crash event and PageError its uncaught-script-error
                // event; both feed the same error buffer.
                this.Page.Error += this.PageError;
            }

            public void Reset()
            {
                console.Clear();
                error.Clear();
                this.HasError = false;
                this.HasMessage = false;
            }

            private void PageError(object sender, EventArgs eventArgs)
            {
                HasError = true;
                // Crash events carry their text in Error and script errors in Message; other
                // argument types still set HasError but add no text.
                if (eventArgs is PuppeteerSharp.ErrorEventArgs)
                {
                    PuppeteerSharp.ErrorEventArgs args = eventArgs as PuppeteerSharp.ErrorEventArgs;
                    error.Append(args.Error);
                }
                else if(eventArgs is PageErrorEventArgs)
                {
                    PageErrorEventArgs args = eventArgs as PageErrorEventArgs;
                    error.Append(args.Message);
                }
            }

            private void LogToConsole(object sender, ConsoleEventArgs eventArgs)
            {
                this.HasMessage = true;
                // One line per console message, so the text reads as a log.
                console.Append(string.Format("{0}{1}", eventArgs.Message, Environment.NewLine));
            }

            public string Error
            {
                get
                {
                    return this.error.ToString();
                }
            }

            public string Console
            {
                get
                {
                    return this.console.ToString();
                }
            }
        }
    }

}
