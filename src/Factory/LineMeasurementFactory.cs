using System.Linq;
using System.Windows.Media;
using DSOGen3.Sections;
using DSOGraphManager;

namespace DSOGen3.Factory
{

    /// <summary>
    /// Adds and hides named graph annotations for measurement graphics.
    /// </summary>
    internal static class LineMeasurementFactory
    {
        /// <summary>
        /// Adds a visual element to the graph when a selected measurement of the current mode matches its name.
        /// </summary>
        /// <param name="name">Unique identifier of the visual element to be added.</param>
        /// <param name="X">Array of X coordinates</param>
        /// <param name="Y">Array of Y coordinates</param>
        /// <param name="c">Color.</param>
        /// <param name="g">Target graph to add the visual element.</param>
        /// <param name="type">Annotation type that allow us to distinguish between annotations.</param>
        /// <param name="bShouldFill">Flag value that is used to tell whether the visual element should take the color or be empty.</param>
        public static void Draw(string name, double[] X, double[] Y, Color c, Graph g, AnnotationType type, bool bShouldFill = true)
        {
            // The name matches when it contains the measurement's enum text anywhere, so one enum
            // name inside another matches both. Nothing is drawn unless a selected measurement
            // uses the current mode.
            if (MeasurementsModel.SelectedMeasurements.Count > 0 && MeasurementsModel.SelectedMeasurements.Where(m => name.Contains(m.MeasurementEnum.ToString()) &&
                m.SelectedMode == App.Context.UserSettings.Mode).ToList().Count > 0)
            {
                g.GraphManager.AddAnnotation(name, type, c, bShouldFill, X, Y, 0);
            }
        }

        /// <summary>
        /// Removes a visual element from the graph.
        /// </summary>
        /// <param name="name">Unique identifier of the visual element to be removed.</param>
        /// <param name="g">Target graph to remove the visual element.</param>
        /// <param name="resetZoom">Flag that tells whether to reset zoom to view all the visual elements on the graph.</param>
        public static void Remove(string name, Graph g, bool resetZoom = true)
        {
            // Hides by name without checking the selection, so it also works after a measurement
            // is deselected.
            g.GraphManager.HideAnnotation(name, resetZoom);
        }
    }
}
