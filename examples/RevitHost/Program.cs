// Plays Revit's part for the RvBatchTransmit add-in, on the Revit stand-in: loads the add-in its
// manifest names, starts it, opens the model given on the command line, presses the add-in's
// button and shuts the add-in down, printing what each call returned and what the add-in showed.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

if (args.Length != 1 || !File.Exists(args[0]))
{
    Console.WriteLine("Usage: RevitHost <model file>");
    return 1;
}

string folder = AppContext.BaseDirectory;
XElement addIn = XDocument.Load(Path.Combine(folder, "RvBatchTransmit.addin")).Root.Element("AddIn");
Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, (string)addIn.Element("Assembly")));
var application = (IExternalApplication)Activator.CreateInstance(assembly.GetType((string)addIn.Element("FullClassName"), true), true);
Console.WriteLine($"Loaded {addIn.Element("FullClassName").Value} from {addIn.Element("Assembly").Value}");

var revit = new Application();
var uiControlled = new UIControlledApplication(revit);
Step("OnStartup", () => application.OnStartup(uiControlled));
foreach (var tab in uiControlled.RibbonTabs)
    foreach (var panel in tab.Value)
        foreach (PushButton button in panel.Items.OfType<PushButton>())
            Console.WriteLine($"Ribbon: {tab.Key} > {panel.Name} > {button.ItemText} ({button.ClassName}): {button.ToolTip}");

var uiApplication = new UIApplication(revit);
uiApplication.OpenAndActivateDocument(Path.GetFullPath(args[0]));
Console.WriteLine($"Opened {uiApplication.ActiveUIDocument.Document.Title}");

// The button: the command class its push button names, or the one the add-in's ribbon would name.
string className = uiControlled.RibbonTabs.Values.SelectMany(p => p).SelectMany(p => p.Items).OfType<PushButton>()
    .Select(b => b.ClassName).FirstOrDefault() ?? "RvBatchTransmit.EntryCommand";
var command = (IExternalCommand)Activator.CreateInstance(assembly.GetType(className, true));
Step("Pressed " + className, () =>
{
    string message = null;
    return command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
});

Step("OnShutdown", () => application.OnShutdown(uiControlled));
return 0;

// Revit catches what an add-in throws: so does the host, and it prints it.
static void Step(string name, Func<Result> call)
{
    try
    {
        Console.WriteLine($"{name}: {call()}");
    }
    catch (Exception ex)
    {
        Console.WriteLine($"{name}: threw {ex.GetType().Name}: {ex.Message}");
    }
}
