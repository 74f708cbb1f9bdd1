/*
 * Lets the user lay out a grid of connected devices as a matrix, put a device in each cell, push
 * each cell's position to its device, and save, delete, import or export matrices through the
 * database context. The cells live in viewModel.MatrixDeviceList and GenerateMatrix rebuilds them
 * when the size or device type changes. Connected devices not yet placed sit in UsableDeviceList,
 * and placed ones move to UnUsableDeviceMap keyed by DeviceNo; assigning or releasing a cell moves
 * a device between the two and then calls UpdateDeviceList. For wireless-capable types a click
 * sends setMatrixPosition, a two-second timer resends or gives up, and OnDeviceMessageListen
 * confirms or rejects the cell from the position the device reports back. Both timers start in the
 * constructor and are cancelled when the page unloads, and ShowCurrentMatrix raises
 * IsGenerateMatrixOnSelectedMatrix so the combo box changes it makes do not rebuild the grid
 * twice.
 */
using Castle.Core.Internal;
using Cs.Common;
using Zalvetia.Core.connectivity;
using Zalvetia.Core.constants;
using Zalvetia.Core.service;
using Zalvetia.Core.services;
using Zalvetia.Core.utils;
using Zalvetia.Gui.db;
using Zalvetia.Gui.Domain;
using Zalvetia.Gui.Event;
using Zalvetia.Gui.helper;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zalvetia.Gui.views
{
    /// <summary>
    /// PageMatrix.xaml 的交互逻辑
    /// </summary>
    public partial class PageMatrix : Page
    {
        /// <summary>
        /// Holds the cell list, matrix list, current device and visibility flags that the XAML
        /// binds to; set once in InitViewModel as the page's DataContext.
        /// </summary>
        private PageMatrixViewModel viewModel;
        private IAppConfig _appConfig;
        /// <summary>
        /// Device type names that use position commands and a sync mode; cells, the selected type
        /// and the current device are all checked against this list.
        /// </summary>
        private IList<string> supportWirelessDeviceType;
        /// <summary>
        /// Created once per page and used for loading, saving, updating and deleting matrices.
        /// </summary>
        private ICsDbContext _dbContext;
        /// <summary>
        /// True while ShowCurrentMatrix is filling the combo boxes, so the text and selection
        /// handlers skip GenerateMatrix; GenerateMatrix clears it in its finally block when called
        /// with its own flag set.
        /// </summary>
        private bool IsGenerateMatrixOnSelectedMatrix = false;
        /// <summary>
        /// Id of the matrix to show when the page loads; set by the constructor and again after an
        /// update so the reload picks the same matrix.
        /// </summary>
        private int? MatrixId
        {
            get;
            set;
        }

        public PageMatrix(int? matrixId = null)
        {
            InitializeComponent();
            NavigationEvent.PostNavigation("string_pageMatrix");
            // Starts both timers at once, so they tick before the page is loaded; MatrixId is set
            // afterwards but is first read in Page_Loaded.
            InitViewModel();
            this.MatrixId = matrixId;
        }

        /// <summary>
        /// Connected devices of the current type that are in no cell, ordered by id;
        /// viewModel.CurrentDeviceIndex indexes into this list.
        /// </summary>
        private IList<Device> UsableDeviceList { get; set; } = new List<Device>();

        /// <summary>
        /// Connected devices already placed in a cell, keyed by DeviceNo; UpdateDeviceList drops
        /// any device found here from UsableDeviceList.
        /// </summary>
        private Dictionary<string, Device> UnUsableDeviceMap { get; set; } = new Dictionary<string, Device>();


        /// <summary>
        /// Fires SetMatrixPositionExecutor every 2000 ms from the start; cancelled in
        /// Page_UnLoaded.
        /// </summary>
        Timer timer;

        /// <summary>
        /// Fires FlashBreathLightExecutor every 3000 ms; cancelled in Page_UnLoaded.
        /// </summary>
        Timer breathLightTimer;

        /// <summary>
        /// Runs on the timer's thread and asks the selected device to flash its breath light, but
        /// only when a device is selected and its type is in supportWirelessDeviceType; a device
        /// without a command helper is skipped.
        /// </summary>
        private void FlashBreathLightExecutor(object state)
        {
            var device = viewModel?.CurrentDevice;
            if(device == null)
            {
                return;
            }

            if (!supportWirelessDeviceType.Contains(device.getDeviceType()))
            {
                return;
            }

            device.cmdHelper?.flashBreathLight();
        }

        private void InitViewModel()
        {
            _appConfig = new CacheAppConfig();
            _dbContext = CsDbFactory.CreateDbContext();
            viewModel = new PageMatrixViewModel();
            base.DataContext = viewModel;
            // Read before the timers start, because FlashBreathLightExecutor uses this list on its
            // first tick at due time 0.
            supportWirelessDeviceType = _appConfig.GetSupportWirelessDeviceType();

            // Due time 0 and period 2000 ms: the position retry check runs at once and then every
            // two seconds.
            timer = ScheduleExecutor.execute(SetMatrixPositionExecutor, null, 0, 2000);
            breathLightTimer = ScheduleExecutor.execute(FlashBreathLightExecutor, null, 0, 1000 * 3);

            // Device type names offered in DeviceTypeComboobx; ShowCurrentMatrix finds a saved
            // type in this list by index.
            viewModel.MatrixDeviceType = _appConfig.GetSupportMatrixList();
        }

        private void Goback(object sender, RoutedEventArgs e)
        {
            base.NavigationService.GoBack();
        }


        /// <summary>
        /// Asks for confirmation, then deletes the selected matrix, reloads the list and returns
        /// the editor to a new matrix; nothing happens when no matrix is selected.
        /// </summary>
        async private void DeleteMatrix(object sender, RoutedEventArgs e)
        {
            if(viewModel.CurrentMatrix == null)
            {
                return;
            }


            var msg = (string)ResourceHelper.FindResource("string_msg_delete");

            // Only a true result deletes; a dialog closed without a choice gives null.
            var confirm = await DialogHost.Show(new DialogMessage
            {
                DataContext = new DialogMessageViewModel
                {
                    Msg = msg
                },
            }) is true;

            if (confirm)
            {
                // The list is read again so the combo box drops the removed matrix, and
                // CurrentMatrix is cleared before ShowCurrentMatrix because that method reads
                // viewModel.CurrentMatrix, not only its argument.
                _dbContext.DeleteMatrix(viewModel.CurrentMatrix);
                var matrixList = _dbContext.GetAllMatrixs();
                viewModel.UpdateMatrixList(matrixList);
                viewModel.CurrentMatrix = null;
                ShowCurrentMatrix(viewModel.CurrentMatrix);
            }

        }

        /// <summary>
        /// Validates the editor, then either inserts a new matrix built from the combo boxes or
        /// writes the edited name, master and sync fields back into CurrentMatrix and its cells;
        /// each failed check shows a message and returns before anything is written.
        /// </summary>
        private void SaveMatrix(object sender, RoutedEventArgs e)
        {
            var matrixName = this.MatrixComboBox.Text;
            if(matrixName.IsNullOrEmpty())
            {
                DialogHelper.ShowInfo("string_msg_setmatrixName");
                return;
            }

            // The master is the cell whose Id is 0; without such a cell the matrix cannot be
            // saved.
            if(viewModel.MatrixDeviceList.Where(d => d.Id == 0).ToList().IsNullOrEmpty())
            {
                DialogHelper.ShowInfo("string_msg_setmatrixMaster");
                return;
            }

            // Every cell must hold a device: a single cell with an empty DeviceNo blocks the save.
            if(!viewModel.MatrixDeviceList.Where(d => d.DeviceNo.IsNullOrEmpty()).ToList().IsNullOrEmpty())
            {
                DialogHelper.ShowInfo("string_msg_setmatrixDevice");
                return;
            }

            // The sync group combo box holds ints, so a missing or non-int selection becomes null
            // here.
            var syncGroupItem = this.SyncGroupCombobox.SelectedItem as int?;
            if(!syncGroupItem.HasValue)
            {
                DialogHelper.ShowInfo("string_msg_setmatrixSyncGroup");
                return;
            }
            var syncGroup = syncGroupItem.Value;

            if(viewModel.CurrentMatrix == null)
            {
                // For a new matrix the type and size come from the selected items of the combo
                // boxes, not from typed text.
                var deviceType = this.DeviceTypeComboobx.SelectedItem.ToString();
                var gw = int.Parse(this.MatrixWCombobox.SelectedItem.ToString());
                var gh = int.Parse(this.MatrixHCombobox.SelectedItem.ToString());
                var mode = SyncMode();
                var wired = 0;
                // Only wireless-capable types need a sync mode; for other types Wired stays 0.
                if (supportWirelessDeviceType.Contains(deviceType))
                {
                    if(mode == null)
                    {
                        DialogHelper.ShowInfo("string_msg_completeInfo");
                        return;
                    }

                    // The radio tag is compared as a string: tag "1" gives Wired 1, any other tag
                    // gives 0.
                    wired = mode == 1.ToString() ? 1 : 0; 
                }
                // First finds a cell here because the check above already required one with Id 0.
                var masterDevice = viewModel.MatrixDeviceList.Where(d => d.Id == 0).First();

                var matrix = new MatrixModel
                {
                    MatrixName = matrixName,
                    Master = masterDevice.DeviceNo,
                    DeviceType = deviceType,
                    Gw = gw,
                    Gh = gh,
                    SyncId = syncGroup,
                    Wired = wired,
                    Mode = 1
                };


                // The cell objects themselves are attached as Devices before SaveMatrix is called.
                matrix.Devices = viewModel.MatrixDeviceList;

                try
                {

                    _dbContext.SaveMatrix(matrix);
                    DialogHelper.ShowInfo("string_msg_saveSuccess");
                    var matrixList = _dbContext.GetAllMatrixs();
                    viewModel.UpdateMatrixList(matrixList);
                    // The new entry is found again by name; if two matrices share the name, the
                    // first in the list is shown.
                    viewModel.CurrentMatrix = matrixList.FirstOrDefault(m => m.MatrixName == matrixName);
                    ShowCurrentMatrix(viewModel.CurrentMatrix);
                }
                catch (Exception exp)
                {
                    DialogHelper.ShowInfo("string_msg_saveFail");
                }
            }
            else
            {
                // Editing keeps the stored type and size; only the name, master and sync group
                // change, and every cell is stamped with the matrix id and the matrix's sync
                // settings.
                var masterDevice = viewModel.MatrixDeviceList.Where(d => d.Id == 0).First();
                viewModel.CurrentMatrix.MatrixName = matrixName;
                viewModel.CurrentMatrix.Master = masterDevice.DeviceNo;

                if (supportWirelessDeviceType.Contains(viewModel.CurrentMatrix.DeviceType))
                {
                    viewModel.CurrentMatrix.SyncId = syncGroup;
                    foreach (var d in viewModel.MatrixDeviceList)
                    {
                        d.MatrixId = viewModel.CurrentMatrix.MatrixId;
                        d.Wired = viewModel.CurrentMatrix.Wired;
                        d.SyncId = syncGroup;
                        d.Mode = viewModel.CurrentMatrix.Mode;
                    }
                }
                else
                {
                    // For types without wireless support the matrix and all its cells are written
                    // with Wired 0 and Mode 0.
                    viewModel.CurrentMatrix.Wired = 0;
                    viewModel.CurrentMatrix.SyncId = syncGroup;
                    viewModel.CurrentMatrix.Mode = 0;
                    foreach (var d in viewModel.MatrixDeviceList)
                    {
                        d.MatrixId = viewModel.CurrentMatrix.MatrixId;
                        d.Wired = 0;
                        d.SyncId = syncGroup;
                        d.Mode = 0;
                    }
                }

                try
                {
                    // UpdateMatrix takes no arguments; it is called after CurrentMatrix and its
                    // cells were changed in place.
                    viewModel.CurrentMatrix.Devices = viewModel.MatrixDeviceList;
                    _dbContext.UpdateMatrix();
                    DialogHelper.ShowInfo("string_msg_saveSuccess");
                    // Storing the id makes GetMatrixListAndShowCurrentMatrix reload and show this
                    // same matrix.
                    this.MatrixId = viewModel.CurrentMatrix.MatrixId;
                    GetMatrixListAndShowCurrentMatrix();
                }catch(Exception exp)
                {
                    DialogHelper.ShowInfo("string_msg_saveFail");
                }
            }
        }

        /// <summary>
        /// Returns the Tag, as a string, of the checked radio button in group SyncRadioBtn inside
        /// SyncRadioBtnGroup_WrapPanel, or null when none is checked; callers treat null as no sync
        /// mode chosen.
        /// </summary>
        private string SyncMode()
        {
            var checkedSyncMode = this.SyncRadioBtnGroup_WrapPanel.Children.OfType<RadioButton>()
                .FirstOrDefault(rb => rb.IsChecked == true && rb.GroupName == "SyncRadioBtn");
            if (checkedSyncMode == null)
            {
                return null;
            }
            var tagValue = checkedSyncMode.Tag.ToString();
            return tagValue;
        }

        private void MatrixH_Change(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Hooks TextChanged of the combo box's editable text box, so typing a height, not only
        /// picking one, rebuilds the grid; the text box exists only once the template is applied,
        /// hence the Loaded event.
        /// </summary>
        private void MatrixH_Load(object sender, RoutedEventArgs e)
        {
            var combox = (sender as ComboBox);

            var textbox = combox.Template.FindName("PART_EditableTextBox", combox) as TextBox;

            textbox.TextChanged += MatrixH_TextChanged;
        }

        /// <summary>
        /// Skipped while ShowCurrentMatrix is setting the combo boxes, because that method calls
        /// GenerateMatrix itself with the saved cells.
        /// </summary>
        private void MatrixH_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsGenerateMatrixOnSelectedMatrix)
            {
                return;
            }
             
            GenerateMatrix();

        }

        /// <summary>
        /// Same hook as MatrixH_Load, for the width combo box.
        /// </summary>
        private void MatrixW_Load(object sender, RoutedEventArgs e)
        {
            var combox = (sender as ComboBox);

            var textbox = combox.Template.FindName("PART_EditableTextBox", combox) as TextBox;

            textbox.TextChanged += MatrixW_TextChanged;
        }

        private void MatrixW_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsGenerateMatrixOnSelectedMatrix)
            {
                return;
            }

            GenerateMatrix();
        }

        /// <summary>
        /// Width is DeviceSize times gw minus 15 per column: with DeviceSize 100 and gw 3 it is 300
        /// - 45 = 255.
        /// </summary>
        private void SetMatrixwidth(int gw)
        {
            viewModel.MatrixWidth = viewModel.DeviceSize * gw - gw * 15;
        }

        /// <summary>
        /// Builds gh by gw cells in row-major order and puts them in the view model; when saved
        /// cells are passed in, they are renumbered and replace the fresh ones, and masterPosition
        /// picks the master entry by its "h-w" text.
        /// </summary>
        private void GenerateMatrix(string masterPosition = null, IList<DeviceModel> matrixDevices = null, bool IsGenerateMatrixOnSelectedMatrix = false)
        {
            // The sizes are read from the editable text boxes, so a value typed but not yet
            // committed is used.
            TextBox textBoxW = MatrixWCombobox.Template.FindName("PART_EditableTextBox", MatrixWCombobox) as TextBox;
            TextBox textBoxH = MatrixHCombobox.Template.FindName("PART_EditableTextBox", MatrixHCombobox) as TextBox;
            if (textBoxW == null || textBoxH == null)
            {
                return;
            }
             
            var textWInput = textBoxW.Text;
            var textHInput = textBoxH.Text;
            // Read on the UI thread before Task.Run, because WPF controls may only be read on the
            // thread that owns them.
            var deviceType = GetCurrentDeviceType();

            try
            {
                // int.Parse throws on empty or non-numeric text, such as while the user is typing;
                // the catch below then returns without changing the grid.
                int gw = int.Parse(textWInput);
                int gh = int.Parse(textHInput);
                // The cell count is limited, not either side: 4 by 5 gives 20, which is compared
                // with MaxMatrixSize.
                if(gw * gh > viewModel.MaxMatrixSize)
                {
                    DialogHelper.ShowInfo("string_msg_MatrixOverMax");
                    return;
                }
                SetMatrixwidth(gw);
                Task.Run(() =>
                {
                    IList<string> positionList = new List<string>();
                    IList<DeviceModel> matrixDeviceList = new List<DeviceModel>();

                    // Index counts from 1 across rows: for gw 3, cell 1-1 is 1, 1-3 is 3 and 2-1
                    // is 4, that is (h-1)*gw+w.
                    int index = 1;
                    for (int h = 1; h <= gh; h++)
                    {
                        for (int w = 1; w <= gw; w++)
                        {
                            // Positions use the "h-w" text, row first, the same form that the
                            // master choice and the click handler compare against.
                            positionList.Add($"{h}-{w}");
                            matrixDeviceList.Add(new DeviceModel
                            {
                                DeviceType = deviceType,
                                Gw = gw,
                                Gh = gh,
                                PositionW = w,
                                PositionH = h,
                                Index = index
                            });

                            // A saved cell at the same row and column takes the fresh index, so
                            // saved cells follow the numbering of the current size.
                            var currentDevice = matrixDevices?.FirstOrDefault(d => d.PositionH == h && d.PositionW == w);
                            if(currentDevice != null)
                            {
                                currentDevice.Index = index;
                            }
                            index++;
                        }
                    }
                    // Saved cells are used only when the list is non-empty; otherwise the freshly
                    // built cells are used.
                    if (!matrixDevices.IsNullOrEmpty())
                    {
                        matrixDeviceList = matrixDevices;
                    }

                    // Switches back to the UI thread to update the bound lists and the master
                    // combo box.
                    Dispatcher.Invoke(() =>
                    {
                        viewModel.UpdatePositionList(positionList);
                        if (masterPosition == null)
                        {
                            // Without a given master the first entry of the position list becomes
                            // the master choice.
                            MasterCombobox.SelectedIndex = 0;
                        }
                        else
                        {
                            // IndexOf gives -1 when the saved master position is not in the list,
                            // which leaves the master combo box unselected.
                            var masterIndex = viewModel.MasterPositionList.IndexOf(masterPosition);
                            MasterCombobox.SelectedIndex = masterIndex;
                        }
                        viewModel.UpdateMatrixDeviceList(matrixDeviceList);
                        // Both device collections are emptied before RefreshDeviceList sorts the
                        // connected devices against the new cells: those named by a cell go to the
                        // map, the rest become usable.
                        UsableDeviceList.Clear();
                        UnUsableDeviceMap.Clear();
                        RefreshDeviceList();
                    });
                });
                
            }
            catch (Exception e)
            {
                return;
            }
            finally
            {
                // The parameter shadows the field; only a call passing true, as ShowCurrentMatrix
                // does, clears the field, and this runs once the work is queued, before the
                // background task finishes.
                if (IsGenerateMatrixOnSelectedMatrix)
                {
                    this.IsGenerateMatrixOnSelectedMatrix = false;
                }
            }
        }

       

        /// <summary>
        /// Loads the list and shows the matrix with MatrixId once the page is loaded.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            GetMatrixListAndShowCurrentMatrix();
        }

        /// <summary>
        /// Stops both timers so they no longer act on the page after it leaves.
        /// </summary>
        private void Page_UnLoaded(object sender, RoutedEventArgs e)
        {
            ScheduleExecutor.cancel(timer);
            ScheduleExecutor.cancel(breathLightTimer);
        }


        /// <summary>
        /// Reloads all matrices into the view model, sets CurrentMatrix from MatrixId and refreshes
        /// the editor; a null result from GetMatrix shows the blank editor.
        /// </summary>
        private void GetMatrixListAndShowCurrentMatrix()
        {
            var matrixList = _dbContext.GetAllMatrixs();
            viewModel.UpdateMatrixList(matrixList);
            viewModel.CurrentMatrix = _dbContext.GetMatrix(MatrixId);
            ShowCurrentMatrix(viewModel.CurrentMatrix);
        }

        /// <summary>
        /// With a matrix, fills and locks the type, size and sync controls and rebuilds the grid
        /// from its saved cells; with null, resets and unlocks the controls and builds an empty
        /// grid. Callers set viewModel.CurrentMatrix first, since the filled branch reads it rather
        /// than matrixModel.
        /// </summary>
        private void ShowCurrentMatrix(MatrixModel matrixModel, bool IsClearMatrix = false)
        {
            // Raised first so the selection and text changes below do not each rebuild the grid;
            // the GenerateMatrix call at the end clears it in its finally block.
            IsGenerateMatrixOnSelectedMatrix = true;
            if (matrixModel != null)
            {
                var matrixNameIndex = viewModel.MatrixNameList.IndexOf(viewModel.CurrentMatrix.MatrixName);
                MatrixComboBox.SelectedIndex = matrixNameIndex;

                var deviceTypeIndex = viewModel.MatrixDeviceType.IndexOf(viewModel.CurrentMatrix.DeviceType);
                DeviceTypeComboobx.SelectedIndex = deviceTypeIndex;
                DeviceType_WrapPanel.IsEnabled = false;

                var gwIndex = viewModel.MatrixW.IndexOf(viewModel.CurrentMatrix.Gw);
                MatrixWCombobox.SelectedIndex = gwIndex;
                MatrixWCombobox.IsEnabled = false;
                var ghIndex = viewModel.MatrixH.IndexOf(viewModel.CurrentMatrix.Gh);
                MatrixHCombobox.SelectedIndex = ghIndex;
                MatrixHCombobox.IsEnabled = false;

                SyncRadioBtnGroup_WrapPanel.IsEnabled = false;
                SyncRadioBtnGroup_Rectangle.Visibility = Visibility.Visible;
                // Any Wired value other than DeviceConstants.Wireless checks the wired radio.
                if (viewModel.CurrentMatrix.Wired == DeviceConstants.Wireless)
                {
                    WiredLess_Radio.IsChecked = true;
                }
                else
                {
                    Wired_Radio.IsChecked = true;
                }

                if (supportWirelessDeviceType.Contains(viewModel.CurrentMatrix.DeviceType))
                {
                    viewModel.UpdateVisible(true, WiredLess_Radio?.IsChecked ?? false);
                }
                else
                {
                    viewModel.UpdateVisible(false, WiredLess_Radio?.IsChecked ?? false);
                }

                var deviceList = viewModel.CurrentMatrix.Devices;
                // The master cell is the one whose DeviceNo equals the matrix's Master, and its
                // row and column give the "h-w" text that GenerateMatrix selects.
                var masterDevice = deviceList.First(device => device.DeviceNo == viewModel.CurrentMatrix.Master);
                var masterPosition = $"{masterDevice.PositionH}-{masterDevice.PositionW}";
                this.GenerateMatrix(masterPosition, deviceList, true);
            }
            else
            {
                // Defaults for a new matrix: the first device type and the entries at index 2 of
                // the width and height lists; both radios are cleared so a sync mode must be
                // picked.
                DeviceTypeComboobx.SelectedIndex = 0;
                DeviceType_WrapPanel.IsEnabled = true;
                MatrixWCombobox.SelectedIndex = 2;
                MatrixWCombobox.IsEnabled = true;
                MatrixHCombobox.SelectedIndex = 2;
                MatrixHCombobox.IsEnabled = true;
                SyncRadioBtnGroup_WrapPanel.IsEnabled = true;
                SyncRadioBtnGroup_Rectangle.Visibility = Visibility.Collapsed;
                WiredLess_Radio.IsChecked = false;
                Wired_Radio.IsChecked = false;
                this.GenerateMatrix(null, null, true);
            }
        }

        /// <summary>
        /// Hooks the matrix name text box the same way as the size boxes; its handler does nothing.
        /// </summary>
        private void MatrixComboBox_Load(object sender, RoutedEventArgs e)
        {
            var combox = (sender as ComboBox);

            var textbox = combox.Template.FindName("PART_EditableTextBox", combox) as TextBox;

            textbox.TextChanged += MatrixComboBox_TextChanged;
        }

        private void MatrixComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }


        /// <summary>
        /// Shows the chosen matrix and records its id through CsDomain; the index is used directly
        /// on MatrixList, so the combo box items must be in the same order.
        /// </summary>
        private void OnMatrixSelectionchanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            var selectedIndex = comboBox.SelectedIndex;
            // -1 means nothing is selected, as after Reset, and no matrix is recorded.
            if (selectedIndex == -1)
            {
                CsDomain.SetMatrixId(null);
                return;
            }

            viewModel.CurrentMatrix = viewModel.MatrixList[selectedIndex];
            ShowCurrentMatrix(viewModel.CurrentMatrix);
            CsDomain.SetMatrixId(viewModel.CurrentMatrix.MatrixId);
        }

        /// <summary>
        /// 重置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Reset(object sender, EventArgs e)
        {
            // Clearing the selection first records no matrix through the selection handler, then
            // the editor returns to a new, empty matrix.
            MatrixComboBox.SelectedIndex = -1;
            this.viewModel.CurrentMatrix = null;
            ShowCurrentMatrix(viewModel.CurrentMatrix);
        }

        /// <summary>
        /// Moves to the previous usable device; stays put at the first one.
        /// </summary>
        private void PreDeviceClick(object s, RoutedEventArgs e)
        {
            var index = viewModel.CurrentDeviceIndex - 1;
            if(index < 0)
            {
                return;
            }
            viewModel.CurrentDevice = UsableDeviceList[index];
            viewModel.CurrentDeviceIndex = index;
        }

        /// <summary>
        /// Moves to the next usable device; stays put at the last one.
        /// </summary>
        private void NextDeviceClick(object s, RoutedEventArgs e)
        {
            var index = viewModel.CurrentDeviceIndex + 1;
            if (index >= UsableDeviceList.Count)
            {
                return;
            }
            viewModel.CurrentDevice = UsableDeviceList[index];
            viewModel.CurrentDeviceIndex = index;
        }

        private void RefreshDeviceClick(object s, RoutedEventArgs e)
        {
            this.RefreshDeviceList();
        }

        private void OnDeviceTypeComboboxLoaded(object sender, RoutedEventArgs e)
        {
            this.UpdateStatus();
        }

        /// <summary>
        /// Asks the connection pool for connected devices of the selected type, moves any whose
        /// DeviceNo is already in a cell into UnUsableDeviceMap, and passes the rest to
        /// UpdateDeviceList.
        /// </summary>
        private void RefreshDeviceList()
        {
            var deviceType = GetCurrentDeviceType();
            var devices = ConnectPool.getInstance().GetDevicesByDeviceType(deviceType);
            var currentConfigDevices = viewModel.MatrixDeviceList.Where(d => !d.DeviceNo.IsNullOrEmpty()).Select(d => d.DeviceNo).ToList();

            // Walks backwards so RemoveAt does not shift an entry not yet visited.
            for(int i = devices.Count - 1; i >= 0; i--)
            {
                var device = devices[i];
                if (currentConfigDevices.Contains(device.DeviceNo))
                {
                    UnUsableDeviceMap[device.DeviceNo] = device;
                    devices.RemoveAt(i);
                }
            }

            UpdateDeviceList(devices);
        }

        private string GetCurrentDeviceType()
        {
            // Null when nothing is selected or the item is not a string.
            return this.DeviceTypeComboobx.SelectedItem as string;
        }

        /// <summary>
        /// Replaces UsableDeviceList with the given devices minus those in UnUsableDeviceMap,
        /// ordered by id, updates the device count, and keeps or picks the current device.
        /// </summary>
        public void UpdateDeviceList(IList<Device> devices)
        {
            Device currentDevice = null;
            try
            {
                // Takes the device now at the old index; an index of -1 or past the end throws,
                // which is swallowed and keeps no device. After an assignment removed the current
                // device, the index lands on the next one: with A, B, C and A at 0 assigned, index
                // 0 now yields B.
                currentDevice = UsableDeviceList[viewModel.CurrentDeviceIndex];
            }catch(Exception exp)
            {

            }
            // Builds a new list, so the list passed in, often the old UsableDeviceList, is not
            // changed here.
            UsableDeviceList = devices.Where(device => !UnUsableDeviceMap.Values.Contains(device)).OrderBy(device => device.id).ToList();
            // The count covers usable and placed connected devices together.
            viewModel.DeviceCount = UsableDeviceList.Count + UnUsableDeviceMap.Values.Count;
            if(currentDevice != null)
            {
                // If the kept device is not in the new list, IndexOf gives -1 while CurrentDevice
                // still points at it.
                var index = UsableDeviceList.IndexOf(currentDevice);
                viewModel.CurrentDeviceIndex = index;
                viewModel.CurrentDevice = currentDevice;
            }
            else
            {
                // With no device kept, the first usable device becomes current, or the selector is
                // hidden with index -1 when none is left.
                if (!UsableDeviceList.IsNullOrEmpty()) {
                    viewModel.CurrentDeviceVisiable = Visibility.Visible;
                    viewModel.CurrentDevice = UsableDeviceList[0];
                    viewModel.CurrentDeviceIndex = 0;
                }
                else
                {
                    viewModel.CurrentDevice = null;
                    viewModel.CurrentDeviceIndex = -1;
                    viewModel.CurrentDeviceVisiable = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// On a type change the sync controls are updated and, unless ShowCurrentMatrix is setting
        /// the type, the grid is rebuilt for the new type; any exception from that rebuild is
        /// ignored.
        /// </summary>
        private void OnDeviceTypeComboboxSelectinChanged(object sender, SelectionChangedEventArgs e)
        {

            UpdateStatus();
            try
            {
                if (!IsGenerateMatrixOnSelectedMatrix)
                {
                    GenerateMatrix();
                }
            }
            catch(Exception exp)
            {

            }
            
        }

        /// <summary>
        /// Shows or hides the sync controls by whether the selected type supports wireless; a radio
        /// not yet created counts as unchecked.
        /// </summary>
        private void UpdateStatus()
        {
            var currentTypeDevice = GetCurrentDeviceType();

            if (supportWirelessDeviceType.Contains(currentTypeDevice))
            {
                viewModel.UpdateVisible(true, WiredLess_Radio?.IsChecked ?? false);
            }
            else
            {
                viewModel.UpdateVisible(false, WiredLess_Radio?.IsChecked ?? false);
            }
        }

        /// <summary>
        /// Handles a click on a cell: the Border's DataContext is its DeviceModel, and
        /// wireless-capable types go through the position-setting path while other types are
        /// toggled directly.
        /// </summary>
        private void OnMatrixPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            var deviceModel = border.DataContext as DeviceModel;

            if (supportWirelessDeviceType.Contains(deviceModel.DeviceType))
            {
                ConfigMatrixDeviceWithSetPosition(deviceModel);
            }
            else
            {

                ConfigMatrixDeviceWithWithoutSetPosition(deviceModel);
            }

        }

        /// <summary>
        /// Toggles a cell for types without position commands: an empty cell takes the current
        /// device and copies its id into Id and Master, and a filled cell gives its device back and
        /// is reset to empty with Id -1. No command is sent to the device.
        /// </summary>
        private void ConfigMatrixDeviceWithWithoutSetPosition(DeviceModel deviceModel)
        {
           
            if (deviceModel.DeviceNo.IsNullOrEmpty())
            {
                if (viewModel.CurrentDevice == null)
                {
                    return;
                }
                var initDevice = viewModel.CurrentDevice;
                deviceModel.DeviceNo = initDevice.DeviceNo;
                deviceModel.Id = initDevice.id;
                deviceModel.Master = initDevice.id;

                // The device moves from the usable list into the map, and UpdateDeviceList then
                // advances the selector to the next usable device.
                UsableDeviceList.Remove(initDevice);
                UnUsableDeviceMap.Add(initDevice.DeviceNo, initDevice);
                UpdateDeviceList(UsableDeviceList);
            }
            else
            {
                // A saved device that is not connected was never put in the map.
                var reInitDevice = UnUsableDeviceMap.GetValueOrDefault(deviceModel.DeviceNo);
                if (reInitDevice != null)
                {
                    UsableDeviceList.Add(reInitDevice);
                }
                // Removing a DeviceNo that is not in the map leaves the map unchanged.
                UnUsableDeviceMap.Remove(deviceModel.DeviceNo);
                UpdateDeviceList(UsableDeviceList);

                deviceModel.DeviceNo = "";
                deviceModel.Id = -1;
            }
        }


        /// <summary>
        /// Toggles a cell for wireless-capable types, after a sync mode has been chosen. Filling
        /// needs an online current device; the cell is filled, the device moves to the map, the
        /// page subscribes to its reports and setMatrixPosition is sent, leaving two retries for
        /// SetMatrixPositionExecutor. Clearing resets the cell and returns the device.
        /// </summary>
        private void ConfigMatrixDeviceWithSetPosition(DeviceModel deviceModel)
        {
            var mode = SyncMode();
            if (mode == null)
            {
                DialogHelper.ShowInfo("string_msg_selectSyncMode");
                return;
            }
            // Tag "1" selects this branch and Wired 1; any other tag takes the branch below with
            // Wired 0.
            var isSelectWirelessSyncMode = mode == 1.ToString();
            var wired = isSelectWirelessSyncMode ? 1 : 0;
            // The master choice is "h-w" text, compared with the clicked cell's position.
            var masterDevice = MasterCombobox.SelectedItem as string;
            if (isSelectWirelessSyncMode)
            {
                if (deviceModel.DeviceNo.IsNullOrEmpty())
                {
                    var currentDevice = viewModel.CurrentDevice;
                    if (currentDevice == null)
                    {
                        return;
                    }
                    if (!currentDevice.IsOnline)
                    {
                        return;
                    }
                    var position = $"{deviceModel.PositionH}-{deviceModel.PositionW}";
                    
                    // The master cell gets Id and Master 0, the mark SaveMatrix looks for; other
                    // cells use their grid index, such as 4 for cell 2-1 of a three-wide grid.
                    if(position == masterDevice)
                    {
                        deviceModel.Id = 0;
                        deviceModel.Master = 0;
                    }
                    else
                    {
                        deviceModel.Id = deviceModel.Index;
                        deviceModel.Master = deviceModel.Index;
                    }

                    // Checked after Id and Master are set but before the cell takes a device, so a
                    // missing group leaves the cell empty.
                    var syncGroupItem = SyncGroupCombobox.SelectedItem as int?;
                    if (!syncGroupItem.HasValue)
                    {
                        DialogHelper.ShowInfo("string_msg_setmatrixSyncGroup");
                        return;
                    }
                    int syncId = syncGroupItem.Value;

                    deviceModel.DeviceNo = currentDevice.DeviceNo;
                    deviceModel.Wired = wired;
                    deviceModel.SyncId = syncId;
                    deviceModel.Mode = 1;

                    UsableDeviceList.Remove(currentDevice);
                    UnUsableDeviceMap.Add(currentDevice.DeviceNo, currentDevice);
                    UpdateDeviceList(UsableDeviceList);

                    // Subscribes to the device's reports so OnDeviceMessageListen can confirm the
                    // position.
                    currentDevice.AddMessageEventHandler(OnDeviceMessageListen);

                    // Two retries are left after this first send; the due time is now, so the
                    // executor resends once two or more seconds have passed.
                    deviceModel.SetPositionTryTime = 2;
                    deviceModel.SetPositionDueTime = Utils.LocalTimestampSecond();
                    deviceModel.IsSettingPosition = true;
                    currentDevice.cmdHelper?.setMatrixPosition(deviceModel.Wired, deviceModel.SyncId, deviceModel.Master, deviceModel.Mode, deviceModel.PositionW, deviceModel.PositionH, deviceModel.Gw, deviceModel.Gh);


                }
                else
                {
                    // Releasing marks the cell as unconfirmed and stops any retries before the
                    // device goes back to the usable list.
                    deviceModel.MatrixId = -1;
                    deviceModel.Id = -1;
                    deviceModel.IsSetPosition = false;
                    deviceModel.SetPositionTryTime = 0;

                    // A saved device that is not connected was never put in the map.
                    var oldDevice = UnUsableDeviceMap.GetValueOrDefault(deviceModel.DeviceNo);
                    if (oldDevice != null)
                    {
                        UsableDeviceList.Add(oldDevice);
                    }
                    UnUsableDeviceMap.Remove(deviceModel.DeviceNo);
                    UpdateDeviceList(UsableDeviceList);

                    deviceModel.DeviceNo = "";
                    // Only a device found in the map is told to clear its position.
                    oldDevice?.cmdHelper?.clearMatrixPosition();
                }
            }
            else
            {

                if (deviceModel.DeviceNo.IsNullOrEmpty())
                {
                    var currentDevice = viewModel.CurrentDevice;
                    if (currentDevice == null)
                    {
                        return;
                    }
                    if (!currentDevice.IsOnline)
                    {
                        return;
                    }

                    deviceModel.DeviceNo = currentDevice.DeviceNo;
                    deviceModel.Id = currentDevice.id;
                    deviceModel.Master = currentDevice.id;
                    deviceModel.Wired = wired;
                    // In this mode the sync group combo box is not read: SyncId is fixed at 1, and
                    // Id and Master take the device's own id.
                    deviceModel.SyncId = 1;
                    deviceModel.Mode = 1;

                    UsableDeviceList.Remove(currentDevice);
                    UnUsableDeviceMap.Add(currentDevice.DeviceNo, currentDevice);
                    UpdateDeviceList(UsableDeviceList);

                    currentDevice.AddMessageEventHandler(OnDeviceMessageListen);

                    deviceModel.SetPositionTryTime = 2;
                    deviceModel.SetPositionDueTime = Utils.LocalTimestampSecond();
                    deviceModel.IsSettingPosition = true;
                    currentDevice.cmdHelper?.setMatrixPosition(deviceModel.Wired, deviceModel.SyncId, deviceModel.Master, deviceModel.Mode, deviceModel.PositionW, deviceModel.PositionH, deviceModel.Gw, deviceModel.Gh);

                }
                else
                {
                    // Releasing in this mode returns the device but sends no clear command.
                    deviceModel.MatrixId = -1;
                    deviceModel.Id = -1;
                    deviceModel.IsSetPosition = false;
                    deviceModel.SetPositionTryTime = 0;
                    var oldDevice = UnUsableDeviceMap.GetValueOrDefault(deviceModel.DeviceNo);
                    if (oldDevice != null)
                    {
                        UsableDeviceList.Add(oldDevice);
                    }
                    UnUsableDeviceMap.Remove(deviceModel.DeviceNo);
                    UpdateDeviceList(UsableDeviceList);
                    deviceModel.DeviceNo = "";
                }
            }
        }

        /// <summary>
        /// Taken only by SetMatrixPositionExecutor.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Timer callback every two seconds. For each cell still waiting for a position report it
        /// resends setMatrixPosition while retries remain; once they are used up without
        /// IsSetPosition, it frees the device and empties the cell. With a first send at time t,
        /// resends follow at about t+2 and t+4 and the cell is freed on a later tick.
        /// </summary>
        private void SetMatrixPositionExecutor(object state)
        {
            lock (_lock)
            {
                // The cells, the usable list and the map are changed on the UI thread, so the
                // timer does its part there too.
                Dispatcher.Invoke(() =>
                {
                    var notSettingPositionDevices = viewModel.MatrixDeviceList.Where(deviceModel => !string.IsNullOrEmpty(deviceModel.DeviceNo) && deviceModel.IsSettingPosition).ToList();
                    foreach (var deviceModel in notSettingPositionDevices)
                    {
                        if (deviceModel.SetPositionTryTime > 0)
                        {

                            // Resends only once two seconds have passed since the last send, each
                            // resend using up one try.
                            if (Utils.LocalTimestampSecond() - deviceModel.SetPositionDueTime >= 2)
                            {
                                deviceModel.SetPositionTryTime--;
                                deviceModel.SetPositionDueTime = Utils.LocalTimestampSecond();

                                //超时没有设置位置成功
                                Device device = UnUsableDeviceMap[deviceModel.DeviceNo];
                                device?.cmdHelper?.setMatrixPosition(deviceModel.Wired, deviceModel.SyncId, deviceModel.Master, deviceModel.Mode, 
                                    deviceModel.PositionW, deviceModel.PositionH, deviceModel.Gw, deviceModel.Gh);
                            }
                        
                        }
                        else
                        {
                            // Retries are used up: an unconfirmed cell gives its device back and
                            // becomes empty, while a confirmed one is left as it is.
                            if (!deviceModel.IsSetPosition)
                            {
                                deviceModel.SetPositionTryTime = 0;
                                deviceModel.IsSettingPosition = false;
                                var oldDevice = UnUsableDeviceMap[deviceModel.DeviceNo];
                                UsableDeviceList.Add(oldDevice);
                                UnUsableDeviceMap.Remove(oldDevice.DeviceNo);
                                UpdateDeviceList(UsableDeviceList);
                                deviceModel.DeviceNo = "";
                            }
                        }

                    }
                });
            }
            
        }

        /// <summary>
        /// Handles device reports. A set report is followed by a request to read the position back;
        /// the read is matched to the cell holding the device's DeviceNo and compared with what was
        /// sent. In the wired and wireless cases a match sets IsSetPosition, a mismatch frees the
        /// device and empties the cell, and both end IsSettingPosition so the executor stops
        /// checking the cell.
        /// </summary>
        public void OnDeviceMessageListen(Device device, DeviceMsgCode code, string? position, int? downloadState)
        {
            // Reports come on the device's thread; the cells, the usable list and the map are
            // changed on the UI thread.
            Dispatcher.Invoke(() =>
            {
                switch (code)
                {
                    case DeviceMsgCode.SetMatixPosition:
                        // The answer to this request arrives later as GetMatrixPosition.
                        device.cmdHelper.getMatrixPosition();
                        break;
                    case DeviceMsgCode.GetMatrixPosition:
                        // A report from a device in no cell, such as one already released, finds
                        // nothing and is ignored.
                        var settingDevice = viewModel.MatrixDeviceList.FirstOrDefault(deviceModel => deviceModel.DeviceNo == device.DeviceNo);
                        if (settingDevice != null)
                        {
                            // A wired device is checked only for its row, column and grid size.
                            if(device.wired == DeviceConstants.Wired)
                            {
                                if(device.PositionW != settingDevice.PositionW || device.PositionH != settingDevice.PositionH
                                    || device.gw != settingDevice.Gw || device.gh != settingDevice.Gh)
                                {
                                    // TryTime 0 together with the empty DeviceNo keeps the
                                    // executor from resending to this cell.
                                    settingDevice.SetPositionTryTime = 0;
                                    var oldDevice = UnUsableDeviceMap[settingDevice.DeviceNo];
                                    UsableDeviceList.Add(oldDevice);
                                    UnUsableDeviceMap.Remove(oldDevice.DeviceNo);
                                    UpdateDeviceList(UsableDeviceList);
                                    settingDevice.DeviceNo = "";
                                }
                                else
                                {
                                    settingDevice.IsSetPosition = true;
                                }
                                settingDevice.IsSettingPosition = false;
                            }
                            else if (device.wired == DeviceConstants.WiredUnknow)
                            {
                                // With TryTime 0 and IsSetPosition true, the executor no longer
                                // resends to or releases this cell.
                                settingDevice.SetPositionTryTime = 0;
                                settingDevice.IsSetPosition = true;
                                // Already on the UI thread, so this Invoke runs the dialog at
                                // once.
                                Dispatcher.Invoke(() =>
                                {
                                    DialogHelper.ShowInfo("string_msg_NoWirelessModel");
                                });
                            }
                            else
                            {
                                // Other devices must report back every field that was sent, from
                                // Wired through the grid size.
                                if(device.wired != settingDevice.Wired ||
                                    device.syncId != settingDevice.SyncId
                                    || device.master != settingDevice.Master
                                    || device.mode != settingDevice.Mode
                                    || device.PositionW != settingDevice.PositionW
                                    || device.PositionH != settingDevice.PositionH
                                    || device.gw != settingDevice.Gw
                                    || device.gh != settingDevice.Gh)
                                {
                                    settingDevice.SetPositionTryTime = 0;
                                    var oldDevice = UnUsableDeviceMap[settingDevice.DeviceNo];
                                    UsableDeviceList.Add(oldDevice);
                                    UnUsableDeviceMap.Remove(oldDevice.DeviceNo);
                                    UpdateDeviceList(UsableDeviceList);
                                    settingDevice.DeviceNo = "";
                                }
                                else
                                {
                                    settingDevice.IsSetPosition = true;
                                }
                                settingDevice.IsSettingPosition = false;
                            }
                        }
                        break;
                }
            });
        }

        #region 同步模式选择

        /// <summary>
        /// The sync radio handlers tell UpdateVisible that sync controls apply and whether the
        /// wireless mode is the one chosen: false here, true for the other radio.
        /// </summary>
        public void OnWiredSyncModeChecked(object sender, RoutedEventArgs e)
        {
            viewModel?.UpdateVisible(true, false);
        }

        public void OnWireLessSyncModeChecked(object sender, RoutedEventArgs e)
        {
            viewModel?.UpdateVisible(true, true);
        }

        #endregion

        #region 导入导出

        /// <summary>
        /// Reads a JSON matrix chosen by the user, copies its fields and cells into new models,
        /// refuses a name already in MatrixList, then saves and shows it; any read, parse or save
        /// exception shows the failure message and is logged.
        /// </summary>
        private void ClickImport(object sender, RoutedEventArgs e)
        {
            var file = FileHelper.SelectFileDialog();
            if(file == null)
            {
                return;
            }
            try
            {
                string content = System.IO.File.ReadAllText(file);
                MatrixCopy? matrix = MessageUtils.deserializeObject<MatrixCopy>(content);
                if(matrix == null || matrix.Devices == null)
                {
                    DialogHelper.ShowInfo("string_label_import_fail");
                    return;
                }

                // Only the stored fields are copied; Index and the position flags keep their
                // defaults until GenerateMatrix renumbers the cells.
                IList<DeviceModel> devices = new List<DeviceModel>();
                foreach(var device in matrix.Devices)
                {
                    devices.Add(
                        new DeviceModel
                        {
                            DeviceNo = device.DeviceNo,
                            DeviceType = device.DeviceType,
                            Id = device.Id,
                            Master = device.Master,
                            Wired = device.Wired,
                            SyncId = device.SyncId,
                            Mode = device.Mode,
                            Gw = device.Gw,
                            Gh = device.Gh,
                            PositionW = device.PositionW,
                            PositionH = device.PositionH
                        }
                        );
                }

                string matrixName = matrix.MatrixName; 
                // The name comparison is exact and case-sensitive; with MatrixList null the check
                // is skipped.
                var matrixList = viewModel.MatrixList?.Where(m => m.MatrixName.Equals(matrix.MatrixName)).ToList();
                if (matrixList != null && matrixList.Count > 0)
                {
                    DialogHelper.ShowInfo("string_label_import_fail_matrixExists");
                    return;
                }

                var matrixModel = new MatrixModel
                {
                    MatrixName = matrixName,
                    Master = matrix.Master,
                    DeviceType = matrix.DeviceType,
                    Gw = matrix.Gw,
                    Gh = matrix.Gh,
                    SyncId = matrix.SyncId,
                    Wired = matrix.Wired,
                    Mode = matrix.Mode,
                    Devices = devices
                };
                _dbContext.SaveMatrix(matrixModel);

                DialogHelper.ShowInfo("string_label_import_success");
                var matrixNewModels = _dbContext.GetAllMatrixs();
                viewModel.UpdateMatrixList(matrixNewModels);
                viewModel.CurrentMatrix = matrixNewModels.FirstOrDefault(m => m.MatrixName == matrixModel.MatrixName);
                ShowCurrentMatrix(viewModel.CurrentMatrix);
            }
            catch (Exception exp)
            {
                DialogHelper.ShowInfo("string_label_import_fail");
                LogHelper.WriteLog(exp);
            }
        }

        /// <summary>
        /// Writes the selected matrix and its cells as JSON to a file the user picks, suggesting
        /// the matrix name plus .json; it holds the same fields import reads, so an exported file
        /// can be imported again under a name not yet present.
        /// </summary>
        private void ClickExport(object sender, RoutedEventArgs e)
        {
            var currentMatrix = viewModel.CurrentMatrix;
            if(currentMatrix == null)
            {
                DialogHelper.ShowInfo("string_label_notSelectMatrix");
                return;
            }
            var file = FileHelper.SaveFileDiaolog(currentMatrix.MatrixName + ".json");
            if(file == null)
            {
                return;
            }

            IList<DeviceCopy> devices = new List<DeviceCopy>();
            foreach(var device in currentMatrix.Devices)
            {
                devices.Add(
                    new DeviceCopy
                    {
                        DeviceNo = device.DeviceNo,
                        DeviceType = device.DeviceType,
                        Id = device.Id,
                        Master = device.Master,
                        Wired = device.Wired,
                        SyncId = device.SyncId,
                        Mode = device.Mode,
                        Gw = device.Gw,
                        Gh = device.Gh,
                        PositionW = device.PositionW,
                        PositionH = device.PositionH
                    }
                );
            }

            // Serializing happens before the try, so only the file write is caught and logged.
            var content = MessageUtils.serializeObject(new MatrixCopy
            {
                MatrixName = currentMatrix.MatrixName,
                Master = currentMatrix.Master,
                DeviceType = currentMatrix.DeviceType,
                Gw = currentMatrix.Gw,
                Gh = currentMatrix.Gh,
                SyncId = currentMatrix.SyncId,
                Wired = currentMatrix.Wired,
                Mode = currentMatrix.Mode,
                Devices = devices
            });

            try
            {
                System.IO.File.WriteAllText(file, content, Encoding.UTF8);

                DialogHelper.ShowInfo("string_label_export_success");
            }catch(Exception exp)
            {
                DialogHelper.ShowInfo("string_label_export_fail");
                LogHelper.WriteLog(exp);
            }
        }


        #endregion
    }
}
