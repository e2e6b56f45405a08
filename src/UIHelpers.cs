/*
 * Extension helpers that force a dependency property to be set again, map a measurement to its
 * display text, track which graph in a dictionary is active, remove and dispose a graph, and save
 * a visual to a PNG file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using DSOGen3.Sections;
using Fenlato.DSO.DotNet.SystemFramework;

namespace DSOGen3
{
    public static class UIHelpers
    {
        /// <summary>
        /// Clearing first drops the property back to its fallback value, so setting an equal value
        /// again still raises change callbacks whenever that fallback differs from val.
        /// </summary>
        public static void ValidatePropertyValue(this DependencyProperty dp, UIElement caller, object val)
        {
            caller.ClearValue(dp);
            caller.SetValue(dp, val);
        }

        public static string AsString(this MeasurementItemUI measurement)
        {
            // Any exception from the lookup or from ToString yields an empty string.
            try { return Common.MeasurementsMapping[measurement].ToString(); }
            catch (Exception) { return string.Empty ; }
            
        }

		public static Graph GetActiveGraph(this System.Collections.Concurrent.ConcurrentDictionary<string, Graph>dict)
		{
			// Returns null when no graph is active. If several are active, which one is returned
			// is not defined, because dictionary order is not fixed.
			return dict.Values.Where(gr => gr.Active == true).FirstOrDefault();
		}

		/// <summary>
		/// Leaves only the entry for key active. An unknown key turns every graph off and still
		/// returns true. Returns false only when an exception stops the loop, and by then some
		/// entries may already be changed.
		/// </summary>
		public static bool SetActiveGraph(this System.Collections.Concurrent.ConcurrentDictionary<string, Graph> dict, string key)
		{
			var retVal = false;
			try
			{
				retVal = true;
				foreach (var graphDictEntry in dict)
				{
					if (graphDictEntry.Key == key)
						dict[graphDictEntry.Key].Active = true;
					else
						dict[graphDictEntry.Key].Active = false;
				}
			}
			catch (Exception)
			{
				retVal = false;
			}
			return retVal;
		}

		public static bool RemoveGraph(this System.Collections.Concurrent.ConcurrentDictionary<string, Graph> dict, string key)
		{
			var retVal = true;
			Graph gr = null;
			try
			{
				// A missing key leaves gr null, so the Dispose call throws and the method returns
				// false.
				dict.TryRemove(key, out gr);
				((IDisposable)gr).Dispose();
				gr = null;
			}
			catch (Exception)
			{
				retVal = false;
			}
			return retVal;
		}

        public static void TakeScreenShot(this Visual target, string fileName = @"C:\Capture.png")
        {
            if (target == null || string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // The image is 96 DPI and sized to the drawn content, truncated to whole pixels;
            // bounds of 200.7 by 100.4 give a 200 by 100 image.
            var bounds = VisualTreeHelper.GetDescendantBounds(target);
            var bmp = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96, 96, PixelFormats.Pbgra32);

            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                VisualBrush visualBrush = new VisualBrush(target);
                drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(), bounds.Size));
            }

            bmp.Render(drawingVisual);

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));

            // File.Create overwrites any existing file at fileName.
            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }
    }
}
