/*
 * Pairs a display name with a numeric value for a bindable list entry.
 */
using System.Reflection;

namespace RvBatchTransmit.DataModels
{
    [Obfuscation(Exclude = true)]
    public class IfcDetailLevelItem : ObservableItemBase
    {
        public string Name { get; set; }
        public double Value { get; set; }
    }
}
