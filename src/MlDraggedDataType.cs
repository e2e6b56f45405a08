/*
 * Kinds of dragged data, with None as value 0.
 */
namespace DSOGen3
{
    public enum MlDraggedDataType
    {
        None,
        Signal,
        Measurement,
        Filter
    }
}
