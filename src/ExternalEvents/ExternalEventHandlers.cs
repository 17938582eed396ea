using System;
using System.Runtime.CompilerServices;
using App.TextRecords;
using RvBatchTransmit.Helpers;

namespace ExternalEvents
{
    public class CommandEventHandler : ExternalEventHandlerBase<string>
    {
        public override void Handle(
            Autodesk.Revit.UI.UIApplication a,
            string? b
        )
        {
            try
            {
                if (b == PropertyKeys.ShowWindowCommand()) RvBatchTransmit.App.HandleApplicationEvent(a);
                else if (b == PropertyKeys.BatchCommand()) BatchTransmitter.RunBatch();
                else if (b == PropertyKeys.TransmitCommand()) BatchTransmitService.RunTransmit();
            }
            catch (Exception ex)
            {
                ExceptionExtensions.LogException(ex, true, null);
            }
        }
    }

    public class WindowEventHandler : ExternalEventHandlerBase<BatchTransmitWindow>
    {
        public override void Handle(
            Autodesk.Revit.UI.UIApplication a,
            BatchTransmitWindow? b
        )
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionExtensions.LogException(ex, true, null);
            }
        }
    }

    public abstract class ExternalEventHandlerBase<A> : Autodesk.Revit.UI.IExternalEventHandler
    {
        private readonly object _sync;
        private A? _request;
        private readonly Autodesk.Revit.UI.ExternalEvent _externalEvent;

        public abstract void Handle(
            Autodesk.Revit.UI.UIApplication a,
            A? b
        );

        public ExternalEventHandlerBase()
        {
            _externalEvent = Autodesk.Revit.UI.ExternalEvent.Create(this);

            _sync = new object();
        }

        public void Execute(Autodesk.Revit.UI.UIApplication a)
        {
            A? l;

            lock (this._sync)
            {
                l = this._request;

                this._request = default;
            }

            this.Handle(a, l);
        }

        public string GetName() => this.GetType().Name;

        public void Post(A? a)
        {
            Autodesk.Revit.UI.ExternalEvent? send;

            lock (this._sync)
            {
                this._request = a;
                send = _externalEvent;
            }

            send.Raise();
        }
    }
}
