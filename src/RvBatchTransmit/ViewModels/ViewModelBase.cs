/*
 * Common base of the view models, adding nothing to ObservableItemBase's notification.
 */
using System.Reflection;
using RvBatchTransmit.DataModels;

namespace RvBatchTransmit.ViewModels
{
    [Obfuscation(Exclude = true)]
    public abstract class ViewModelBase : ObservableItemBase
    {
    }
}
