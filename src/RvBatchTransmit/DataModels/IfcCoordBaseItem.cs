/*
 * Pairs a display name with an integer id for a bindable list entry.
 */
using System.Reflection;

namespace RvBatchTransmit.DataModels
{
    [Obfuscation(Exclude = true)]
    public class IfcCoordBaseItem : ObservableItemBase
    {
        public string Name { get; set; }
        public int Id { get; set; }
    }
}
