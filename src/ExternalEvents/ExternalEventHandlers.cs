/*
 * Queues work to run in Revit's API context through ExternalEvent: Post stores one request and
 * raises the event, and when Revit later calls Execute, it takes the stored request and hands it
 * to the subclass's Handle. CommandEventHandler matches the request string against three command
 * keys to open the window, run a batch or run a transmit.
 */
using System;
using System.Runtime.CompilerServices;
using App.TextRecords;
using RvBatchTransmit.Helpers;

namespace ExternalEvents
{
    public class CommandEventHandler : ExternalEventHandlerBase<string>
    {
        public override void Handle(
            Autodesk.Revit.UI.UIApplication app,
            string? request
        )
        {
            try
            {
                // A request that matches none of the keys, null included, does nothing.
                if (request == PropertyKeys.ShowWindowCommand()) RvBatchTransmit.App.HandleApplicationEvent(app);
                else if (request == PropertyKeys.BatchCommand()) BatchTransmitter.RunBatch();
                else if (request == PropertyKeys.TransmitCommand()) BatchTransmitService.RunTransmit();
            }
            catch (Exception ex)
            {
                // Exceptions from any command are logged here and do not leave Handle.
                ExceptionExtensions.LogException(ex, true, null);
            }
        }
    }

    public class WindowEventHandler : ExternalEventHandlerBase<BatchTransmitWindow>
    {
        public override void Handle(
            Autodesk.Revit.UI.UIApplication app,
            BatchTransmitWindow? request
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

    public abstract class ExternalEventHandlerBase<TRequest> : Autodesk.Revit.UI.IExternalEventHandler
    {
        /// <summary>
        /// Guards _request, which Post writes and Execute reads and clears.
        /// </summary>
        private readonly object _sync;
        private TRequest? _request;
        private readonly Autodesk.Revit.UI.ExternalEvent _externalEvent;

        public abstract void Handle(
            Autodesk.Revit.UI.UIApplication app,
            TRequest? request
        );

        public ExternalEventHandlerBase()
        {
            _externalEvent = Autodesk.Revit.UI.ExternalEvent.Create(this);

            _sync = new object();
        }

        public void Execute(Autodesk.Revit.UI.UIApplication app)
        {
            TRequest? request;

            lock (this._sync)
            {
                // Only one request is kept: two Posts before Execute runs leave just the second,
                // and because the field is reset to default, an Execute with no new Post hands
                // Handle the default value.
                request = this._request;

                this._request = default;
            }

            this.Handle(app, request);
        }

        public string GetName() => this.GetType().Name;

        public void Post(TRequest? request)
        {
            Autodesk.Revit.UI.ExternalEvent? send;

            lock (this._sync)
            {
                this._request = request;
                send = _externalEvent;
            }

            send.Raise();
        }
    }
}
