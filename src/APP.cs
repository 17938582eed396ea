/*
 * Revit add-in entry point that, at startup, builds the shared BatchUtilities session, hooks
 * Revit's main window, creates the command event handler and adds one ribbon button with icons,
 * tooltip and URL help. The static fields hold state shared across the add-in: EntryCommand fills
 * the session's document fields, and CommandEventHandler calls HandleApplicationEvent to open the
 * window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RvBatchTransmit.ViewModels;
using Window = System.Windows.Window;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using App.TextRecords;
using Autodesk.Revit.UI;
using ExternalEvents;
using RvBatchTransmit.DataModels;
using RvBatchTransmit.Helpers;

namespace RvBatchTransmit;

[Obfuscation(Exclude = true, ApplyToMembers = false)]
internal class App : IExternalApplication
{
    /// <summary>
    /// Null until the first ShowBatchWindow call builds it; whether it is set decides between
    /// building data and only refreshing cloud files.
    /// </summary>
    public static AppData Data;

    /// <summary>
    /// Assigned in OnStartup before anything else reads it; null! only silences the nullable
    /// warning.
    /// </summary>
    public static BatchUtilities Session = null!;

    public static CommandEventHandler? CommandHandler;

    public static WindowEventHandler? WindowHandler;

    public static BatchTransmitWindow? ActiveWindow;

    public static string HelpTopic = PropertyKeys.HelpTopicName();

    public Result OnStartup(UIControlledApplication application)
    {
        try
        {
            var assembly = Assembly.GetExecutingAssembly().Location;

            var exeName = Path.GetFileNameWithoutExtension(assembly);

            var majorRv = PluginUtilities.GetRevitMajorVersion(Assembly.GetExecutingAssembly());

            var version = Assembly.GetExecutingAssembly().GetName().Version!;

            var configPath = PropertyKeys.ConfigPath();

            var config = PropertyKeys.ConfigName();

            var icon = PropertyKeys.IconName();

            // The session must exist first, since every later step stores into it or uses its
            // window hook.
            Session = new BatchUtilities(majorRv, exeName, version, configPath, config, icon);

            Session.UiControlledApplication = application;
            Session.ControlledApplication = application.ControlledApplication;

            // The handle is needed before the WPF window can be found through HwndSource, and the
            // subclass is installed only after both are stored.
            Session.MainHandle = Session.MainWindowHook.GetHandle();
            Session.MainWindow = (HwndSource.FromHwnd(Session.MainHandle)
                          !.RootVisual as Window)!;
            Session.MainWindowHook.SetWindowSubclass();

            CommandHandler = new CommandEventHandler();

            var panel = Session.MainWindowHook.CreateRibbonPanel(application);

            var pushButtonData = new PushButtonData(
                PropertyKeys.ButtonName(),
                PropertyKeys.ButtonName(),
                assembly,
                PropertyKeys.CommandClassName()
            );

            var pushButton = panel.AddItem(pushButtonData) as PushButton;

            pushButton!.ToolTip = PropertyKeys.ButtonToolTip();

            var largeImage = new Uri(PropertyKeys.LargeImageUri());

            pushButton.LargeImage = new BitmapImage(largeImage);

            var image = new Uri(PropertyKeys.SmallImageUri());

            pushButton.Image = new BitmapImage(image);

            var contextualHelp = new ContextualHelp(ContextualHelpType.Url, PropertyKeys.HelpUrl());

            pushButton.SetContextualHelp(contextualHelp);

            TransmitWorkflow.InitializeOptions();

            PluginUtilities.Configure(false, new List<string> { HelpTopic });

            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            // An exception from any step is logged and turns the whole startup into Failed.
            ExceptionExtensions.LogException(ex, true, null);

            return Result.Failed;
        }
    }

    public Result OnShutdown(UIControlledApplication application)
    {
        try
        {
            // Removes the subclass installed in OnStartup.
            Session.MainWindowHook.RemoveWindowSubclass();

            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            ExceptionExtensions.LogException(ex, true, null);

            return Result.Failed;
        }
    }

    public static void HandleApplicationEvent(UIApplication app)
    {
        ShowBatchWindow();
    }

    public static void ShowBatchWindow()
    {
        if (Data == null)
            Data = new AppData(Session.ControlledApplication);
        else
            RefreshCloudFiles();

        // A new window is built on every call and replaces the previous reference.
        ActiveWindow = new BatchTransmitWindow();

        Session.ShowWindow(
            ActiveWindow,
            false
        );
    }

    public static void RefreshCloudFiles()
    {
        // Example: if models A and B are listed and only A is checked, selected holds A's guid,
        // and GetCloudFiles receives it when the list is refilled.
        var selected = Data.FileModel?.CloudModels.Where(model => model.IsChecked)
            .Select(model => model.ModelGuid).ToList();

        var cloudModels = Data.FileModel.CloudModels;

        // The existing collection is cleared and refilled rather than replaced, so holders of that
        // same instance see the new items.
        cloudModels.Clear();

        Data.GetCloudFiles(selected)
            .ForEach(cloudModels.Add);

        // Checked states are registered again because the items were all added after any earlier
        // registration.
        Data.FileModel.RegisterCloudFileCheckedStates();
    }
}
