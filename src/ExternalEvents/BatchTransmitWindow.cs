using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using App.TextRecords;
using Microsoft.Win32;
using RvBatchTransmit.DataModels;

namespace ExternalEvents
{
    /// <summary>
    ///     The Batch Transmit window: local files, cached cloud models, options, settings, the batch and its progress.
    /// </summary>
    public class BatchTransmitWindow : Window
    {
        /// <summary>
        /// These fields outlive a rebuild, so the window keeps them and Build moves them into the
        /// new panels.
        /// </summary>
        private readonly ListBox _files = new ListBox { DisplayMemberPath = nameof(FileItem.Name), Height = 120 };
        private readonly TextBlock _siteFile = new TextBlock();
        private readonly TextBlock _status = new TextBlock();
        private readonly ProgressBar _progress = new ProgressBar { Height = 14 };
        private readonly ListBox _log = new ListBox { Height = 120 };

        public BatchTransmitWindow()
        {
            Title = PropertyKeys.ButtonName();
            Width = 720;
            Height = 820;
            Build();

            // The runs hold this thread: show each change at Background priority, after the queued input and rendering.
            LogWriter log = BatchUtilities.GetLogWriter();
            Action listener = () => Dispatcher.Invoke(ShowProgress, DispatcherPriority.Background);
            log.Changed += listener;
            // The log writer is static, so the handler must be removed on close. Otherwise the
            // closed window keeps receiving changes.
            Closed += (s, e) => log.Changed -= listener;
            // Shows the current state at once, without waiting for the first change.
            ShowProgress();
        }

        private void Build()
        {
            AppData data = RvBatchTransmit.App.Data;
            // A rebuild (after an import) takes the kept fields out of the panels of the earlier build first.
            foreach (FrameworkElement kept in new FrameworkElement[] { _files, _siteFile, _status, _progress, _log }) (kept.Parent as Panel)?.Children.Remove(kept);
            _files.ItemsSource = data.FileModel.FileCollection;
            // With no site file, this reads just "Site file: ".
            _siteFile.Text = "Site file: " + data.FileModel.SelectedSiteFile?.Name;

            // The same template binds "Name" on every item type, so view types and IFC purposes
            // need a Name property too.
            var cloudModels = new ItemsControl { ItemsSource = data.FileModel.CloudModels, ItemTemplate = CheckBoxTemplate(nameof(FileItem.IsChecked)) };
            var viewTypes = new ItemsControl { ItemsSource = data.ViewTypeData, ItemTemplate = CheckBoxTemplate(nameof(ViewTypeItem.IsChecked)) };
            var purposes = new ItemsControl { ItemsSource = data.IfcPurposeData, ItemTemplate = CheckBoxTemplate(nameof(IfcPurposeItem.IsSelected)) };

            var tabs = new TabControl();
            tabs.Items.Add(new TabItem
            {
                Header = "Files",
                Content = Stack(_files,
                    Row(Button("Add...", AddFiles), Button("Remove", RemoveFiles), Button("Set as site file", SetSiteFile)),
                    _siteFile,
                    new Label { Content = "Cloud models in the local cache" },
                    new ScrollViewer { Content = cloudModels, Height = 160 },
                    Row(Button("Refresh", RefreshCloudModels)))
            });
            tabs.Items.Add(new TabItem { Header = "Options", Content = Fields(data.MainModel) });
            tabs.Items.Add(new TabItem { Header = "Views and sheets", Content = Stack(Fields(data.ViewsToKeepVM), Fields(data.SheetsToKeepVM), viewTypes) });
            tabs.Items.Add(new TabItem { Header = "IFC", Content = Stack(Fields(data.IfcHeaderModel), Fields(data.IfcAddressModel), purposes, Fields(data.IfcClassificationModel)) });

            var buttons = Row(Button("Export settings...", ExportSettings), Button("Import settings...", ImportSettings),
                Button("Batch", (s, e) => Run(PropertyKeys.BatchCommand())), Button("Transmit", (s, e) => Run(PropertyKeys.TransmitCommand())),
                Button("Cancel", (s, e) => BatchUtilities.GetLogWriter().Cancel()));

            // Docked children are laid out in the order added. Buttons go first so they sit
            // lowest, with progress above them. The tabs are added last and fill the remaining
            // space.
            var root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            var progress = Stack(_status, _progress, _log);
            DockPanel.SetDock(progress, Dock.Bottom);
            root.Children.Add(buttons);
            root.Children.Add(progress);
            root.Children.Add(tabs);
            Content = root;
        }

        // One field per option: check boxes for flags, lists for choices, text boxes for the rest.
        private static UIElement Fields(object model)
        {
            var panel = new StackPanel();
            // Only writable, non-indexed properties get a field.
            foreach (PropertyInfo property in model.GetType().GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                Type type = property.PropertyType;
                var binding = new Binding(property.Name) { Source = model, Mode = BindingMode.TwoWay };
                FrameworkElement field;
                // A check box carries its own label, so it skips the label row below.
                if (type == typeof(bool))
                {
                    field = new CheckBox { Content = property.Name };
                    field.SetBinding(CheckBox.IsCheckedProperty, binding);
                    panel.Children.Add(field);
                    continue;
                }
                if (type.IsEnum)
                {
                    field = new ComboBox { ItemsSource = Enum.GetValues(type) };
                    field.SetBinding(ComboBox.SelectedItemProperty, binding);
                }
                else if (type == typeof(string) || type.IsPrimitive)
                {
                    field = new TextBox();
                    field.SetBinding(TextBox.TextProperty, binding);
                }
                else continue;

                panel.Children.Add(Row(new Label { Content = property.Name, Width = 240 }, field));
                field.Width = 400;
            }
            return new ScrollViewer { Content = panel };
        }

        private static DataTemplate CheckBoxTemplate(string checkedProperty)
        {
            var checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(checkedProperty) { Mode = BindingMode.TwoWay });
            checkBox.SetBinding(ContentControl.ContentProperty, new Binding(nameof(FileItem.Name)));
            return new DataTemplate { VisualTree = checkBox };
        }

        private static StackPanel Stack(params UIElement[] children) => Panel(new StackPanel(), children);

        private static StackPanel Row(params UIElement[] children) => Panel(new StackPanel { Orientation = Orientation.Horizontal }, children);

        private static StackPanel Panel(StackPanel panel, UIElement[] children)
        {
            foreach (UIElement child in children) panel.Children.Add(child);
            return panel;
        }

        private static Button Button(string text, RoutedEventHandler onClick)
        {
            var button = new Button { Content = text, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
            button.Click += onClick;
            return button;
        }

        private void AddFiles(object sender, RoutedEventArgs e)
        {
            // Multiselect gives several paths per run.
            var dialog = new OpenFileDialog { Filter = "Revit models (*.rvt)|*.rvt", Multiselect = true };
            if (dialog.ShowDialog(this) != true) return;

            var files = RvBatchTransmit.App.Data.FileModel.FileCollection;
            // Paths already listed are skipped by exact string comparison, so the same file under
            // different letter case is added twice. Size is read once, when the file is added.
            foreach (string path in dialog.FileNames.Where(p => files.All(f => f.LocalPath != p)))
                files.Add(new FileItem { Name = Path.GetFileNameWithoutExtension(path), LocalPath = path, Size = new FileInfo(path).Length });
        }

        private void RemoveFiles(object sender, RoutedEventArgs e)
        {
            // The selection is copied first, because removing items changes SelectedItems during
            // the loop.
            foreach (FileItem item in _files.SelectedItems.Cast<FileItem>().ToList()) RvBatchTransmit.App.Data.FileModel.FileCollection.Remove(item);
        }

        private void SetSiteFile(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the site file becomes null.
            RvBatchTransmit.App.Data.FileModel.SelectedSiteFile = _files.SelectedItem as FileItem;
            _siteFile.Text = "Site file: " + RvBatchTransmit.App.Data.FileModel.SelectedSiteFile?.Name;
        }

        // The window opens again with the cloud models found now.
        private void RefreshCloudModels(object sender, RoutedEventArgs e)
        {
            Close();
            RvBatchTransmit.App.CommandHandler.Post(PropertyKeys.ShowWindowCommand());
        }

        private void ExportSettings(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = "RvBatchTransmit settings (*.xml)|*.xml" };
            if (dialog.ShowDialog(this) == true) RvBatchTransmit.App.Data.Save(dialog.FileName);
        }

        private void ImportSettings(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "RvBatchTransmit settings (*.xml)|*.xml" };
            if (dialog.ShowDialog(this) != true) return;

            // Load returns null for a file that is not a settings file, and the current data is
            // then left untouched.
            AppData imported = AppData.Load(dialog.FileName);
            if (imported == null)
            {
                MessageBox.Show(this, dialog.FileName + " is not an RvBatchTransmit settings file.", PropertyKeys.MessageTitle());
                return;
            }
            // Data is replaced before Build, because Build binds every control to
            // RvBatchTransmit.App.Data. The old controls keep pointing at the old data.
            RvBatchTransmit.App.Data = imported;
            imported.RefreshAfterImport();
            Build();
        }

        private void Run(string command)
        {
            // When ValidateRequiredFolders returns true, the command is not posted.
            if (RvBatchTransmit.App.Data.MainModel.ValidateRequiredFolders()) return;
            RvBatchTransmit.App.CommandHandler.Post(command);
        }

        private void ShowProgress()
        {
            LogWriter log = BatchUtilities.GetLogWriter();
            bool processing = RvBatchTransmit.App.Session.ProgressStatus == TransmitState.Processing && log.IsRunning;
            // Hidden, not Collapsed, keeps the bar's space so the layout does not jump between
            // runs.
            _progress.Visibility = processing ? Visibility.Visible : Visibility.Hidden;
            _status.Text = $"{log.Title} {log.FinishedCount}/{log.FileCount} {log.LogFile}";
            // The maximum is at least 1. With 0 files it is 1 and Value 0 shows an empty bar.
            _progress.Maximum = Math.Max(1, log.FileCount);
            _progress.Value = log.FinishedCount;
            // The list is replaced only when the counts differ, for example 5 shown and 7 written.
            // It gets a copy, not the writer's live list. A line changed in place at the same
            // count is not shown.
            if (_log.Items.Count != log.Lines.Count) _log.ItemsSource = log.Lines.ToList();
        }
    }
}
