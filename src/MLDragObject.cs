/*
 * Pairs a dragged payload with a type tag, so drop targets can check the tag before casting
 * DraggedData.
 */
using System.Windows;
using System.Windows.Controls;
using ML;


namespace DSOGen3
{
    public class MLDragObject
    {
         public MlDraggedDataType DraggedDataType { get;  set; }
        
        public object DraggedData { get; set; }

        public MLDragObject(MlDraggedDataType draggedDataType, object draggedData)
        {
            DraggedDataType = draggedDataType;
            DraggedData = draggedData;
        }
    }
}
