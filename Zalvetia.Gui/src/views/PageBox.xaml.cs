/*
 * Runs a WPF page that drives a box over a serial port. It picks the first detected port whose
 * device name carries the expected identifier, opens it on demand, and turns button clicks into
 * LcpModel commands that lcp encodes and Send writes. Replies arrive on the port's DataReceived
 * thread. Read marshals them to the UI thread, joins them with any cut-off bytes held in pending,
 * splits them with ParseData, and turns each frame's Cmd and Status into a log line or a new box
 * list. The Synchronized methods all lock on the page instance. After CloseSerialPort runs, the
 * port is never opened again for this page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Castle.Core.Internal;
using Cs.Common.windows;
using Zalvetia.Core.LineControl;
using Zalvetia.Core.utils;
using Zalvetia.Gui.Domain;
using Zalvetia.Gui.Event;
using Zalvetia.Gui.helper;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace Zalvetia.Gui.views
{
    /// <summary>
    /// PageBox.xaml 的交互逻辑
    /// </summary>
    public partial class PageBox : Page, IPageBox
    {
        /// <summary>
        /// Red brush for failure log lines, looked up once when the page is built.
        /// </summary>
        private SolidColorBrush ColorRed =
            (SolidColorBrush)ResourceHelper.FindResource("color_brush_red");

        /// <summary>
        /// Gray brush for log lines that report success or a normal state change.
        /// </summary>
        private SolidColorBrush ColorGray =
            (SolidColorBrush)ResourceHelper.FindResource("color_text_gray");

        /// <summary>
        /// Label placed between the hex command and hex status by AddUnKownStatusLog. Unlike the
        /// brushes, it is looked up again whenever the language changes.
        /// </summary>
        private string BoxUnKnowStatus =
            (string)ResourceHelper.FindResource("string_label_BoxUnKnowStatus");

        /// <summary>
        /// Null until OpenSerialPort first succeeds; each later open replaces it with a new
        /// SerialPort instance.
        /// </summary>
        private SerialPort? serialPort;

        /// <summary>
        /// Also set as the DataContext, so BoxList, LogList, SerialPortModel and IsConfigInfo are
        /// what the XAML binds to.
        /// </summary>
        private PageBoxViewModel viewModel;

        /// <summary>
        /// Codec between LcpModel and raw frames: ToByte for outgoing commands, FromByte for each
        /// reply frame that ParseData cuts out.
        /// </summary>
        private ILCP lcp;

        /// <summary>
        /// Hot-plug watcher returned by StartMonitoring in PageLoad and handed back to
        /// StopMonitoring in PageUnLoad.
        /// </summary>
        private ManagementEventWatcher watcher;

        /// <summary>
        /// Once true, OpenSerialPort returns at once. It is only ever set to true here, so a closed
        /// page stays closed.
        /// </summary>
        private bool IsClose;

        // The start of a reply frame that the last read cut off.
        private byte[] pending = new byte[0];

        /// <summary>
        /// Builds the codec and view model before anything can send or bind. The serial port is not
        /// touched until the page is loaded.
        /// </summary>
        public PageBox()
        {
            lcp = new LcpImp();
            viewModel = new PageBoxViewModel();

            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads already resolve against the view model.
            DataContext = viewModel;

            InitializeComponent();

            // Posts the resource key of the page title rather than the resolved text.
            NavigationEvent.PostNavigation("string_label_boxMatrix");
        }

        /// <summary>
        /// The order matters here. UpdateSerialPort must fill SerialPortModel first, because
        /// GetBoxInfo returns without sending anything while SerialPortModel is null.
        /// </summary>
        private void PageLoad(object sender, RoutedEventArgs e)
        {
            EventService.LanguageChangeEvent += OnLanguageChange;

            // 监控串口的热插拔
            watcher = SerialPortHelper.StartMonitoring(SerialPortChanged);

            // Handles a box that is already plugged in before the page opens, since the watcher
            // only reports later changes.
            UpdateSerialPort();

            // Sends the 0x70 query; its reply fills BoxList through Read.
            GetBoxInfo();
        }

        /// <summary>
        /// Undoes PageLoad. Removing the handler stops the static LanguageChangeEvent from keeping
        /// this page alive. CloseSerialPort sets IsClose, so later Send calls no longer open the
        /// port.
        /// </summary>
        private void PageUnLoad(object sender, RoutedEventArgs e)
        {
            EventService.LanguageChangeEvent -= OnLanguageChange;

            // Closes the port before the watcher is stopped.
            CloseSerialPort();

            // 取消监控串口的热插拔
            SerialPortHelper.StopMonitoring(watcher);
        }

        /// <summary>
        /// Refreshes only the unknown-status label; the brushes do not depend on language.
        /// </summary>
        private void OnLanguageChange()
        {
            BoxUnKnowStatus = (string)ResourceHelper.FindResource("string_label_BoxUnKnowStatus");
        }

        /// <summary>
        /// Closes the port and sets IsClose before leaving, so this page instance will not reopen
        /// the port.
        /// </summary>
        private void Goback(object sender, RoutedEventArgs e)
        {
            CloseSerialPort();

            NavigationService.GoBack();
        }

        /// <summary>
        /// Rejects typed text containing any non-digit character. It also empties the whole box, so
        /// typing "a" into "12" leaves it blank rather than "12".
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsNumericInput(e.Text))
            {
                ((TextBox)sender).Text = string.Empty;
                // Marks the event handled so the rejected text is not inserted after the clear.
                e.Handled = true;
            }
        }

        /// <summary>
        /// All returns true for an empty string, so empty input counts as numeric. char.IsDigit
        /// accepts any Unicode decimal digit, not only ASCII 0-9.
        /// </summary>
        private bool IsNumericInput(string value)
        {
            return value.All(char.IsDigit);
        }

        /// <summary>
        /// 串口热拔插 回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SerialPortChanged(object sender, EventArrivedEventArgs e)
        {
            // Runs on the watcher's thread. It re-picks the port first, so the GetBoxInfo that
            // follows sees the current SerialPortModel.
            UpdateSerialPort();

            // 查询盒子信息
            GetBoxInfo();
        }

        /// <summary>
        /// Synchronized takes the same instance lock as OpenSerialPort, CloseSerialPort and Send,
        /// so a hot-plug update cannot run while a command is being written.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void UpdateSerialPort()
        {
            // Keeps only ports whose DeviceName contains SerialPortIdentify (a case-sensitive
            // match), and of those only the first becomes SerialPortModel.
            IList<SerialPortModel> serialPortModels = SerialPortHelper.GetSerialPorts();

            // 过滤字符串
            serialPortModels = serialPortModels
                .Where(p => p.DeviceName.Contains(SerialPortHelper.SerialPortIdentify))
                .ToList();

            // 更新串口
            viewModel.SerialPortModel = serialPortModels.FirstOrDefault();

            // When no matching port is left, the open port is closed but IsClose stays false. When
            // a port appears again, the next Send reopens it, because serialPort.IsOpen is then
            // false.
            if (viewModel.SerialPortModel == null)
            {
                // 关闭串口
                serialPort?.Close();
                // The watcher callback does not run on the UI thread, so the bound BoxList has to
                // be cleared through the Dispatcher, without waiting for it while the lock is held.
                this.Dispatcher.BeginInvoke(() => viewModel.BoxList?.Clear());
            }
        }

        /// <summary>
        /// Sets IsClose under the lock, so an OpenSerialPort waiting on the lock sees it and does
        /// not reopen the port.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void CloseSerialPort()
        {
            IsClose = true;
            serialPort?.Close();
        }

        /// <summary>
        /// Opens the port only when the page is not closed, a port name is known, and no port is
        /// open yet. Exceptions from Open are passed on to Send, which turns them into log
        /// messages.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void OpenSerialPort()
        {
            if (IsClose)
            {
                return;
            }

            // Turns a missing model or a null name into an empty string, so both cases are caught
            // by one check below.
            string portName = viewModel.SerialPortModel?.PortName == null ? "" : viewModel.SerialPortModel.PortName;
            if (String.IsNullOrEmpty(portName))
            {
                return;
            }

            // Makes repeated Send calls cheap: once the port is open, no new SerialPort is made
            // and no second handler is attached.
            if (serialPort != null && serialPort.IsOpen)
            {
                //如果已经打开，则返回
                return;
            }

            // Drops bytes left over from an earlier connection, so they are not glued onto the
            // first reply from the new port.
            pending = new byte[0];
            // The link runs at 19200 baud, 8 data bits, one stop bit.
            serialPort = SerialPortHelper.NewSerialPort(portName, SerialPortHelper.BaudRate_19200,
                SerialPortHelper.DataBits_8, SerialPortHelper.StopBits_One);

            serialPort.Open();

            // The handler is attached to each new SerialPort instance only once, right after it
            // opens.
            serialPort.DataReceived += SerialDataReceivedEventHandler;
        }

        /// <summary>
        /// SerialPort raises DataReceived on a secondary thread; Read moves the work to the UI
        /// thread.
        /// </summary>
        private void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e)
        {
            Read((SerialPort)sender);
        }

        /// <summary>
        /// Flips the bound IsConfigInfo flag that shows or hides the configuration panel.
        /// </summary>
        private void TogglePannel(object? sender, RoutedEventArgs e)
        {
            viewModel.IsConfigInfo = !viewModel.IsConfigInfo;
        }

        /// <summary>
        /// Opens the port if needed, then writes one encoded command, all under the instance lock.
        /// Every failure becomes a red log line instead of an exception. That is safe to do while
        /// holding the lock, because AddLod only queues work on the UI thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Send(LcpModel lcpModel)
        {
            // 打开串口
            try
            {
                // The specific open failures are caught before the general Exception, so each gets
                // its own localized message; the order of the catch blocks matters.
                OpenSerialPort();
            }
            catch (UnauthorizedAccessException)
            {
                string toggleBarText = (string?)ResourceHelper.FindResource("string_label_openPortFail_AccessDeny");
                AddLod(new LogMsgModel()
                {
                    Message = toggleBarText,
                    SolidColorBrush = ColorRed
                });
                return;
            }
            catch (FileNotFoundException)
            {
                string toggleBarText = (string?)ResourceHelper.FindResource("string_label_openPortFail_FileNotFound");
                AddLod(new LogMsgModel()
                {
                    Message = toggleBarText,
                    SolidColorBrush = ColorRed
                });
                return;
            }
            catch (Exception ex)
            {
                string toggleBarText = (string?)ResourceHelper.FindResource("string_label_openPortFail") + ", " +
                                       ex.Message;
                AddLod(new LogMsgModel()
                {
                    Message = toggleBarText,
                    SolidColorBrush = ColorRed
                });
                return;
            }

            // 写指令
            try
            {
                var bytes = lcp.ToByte(lcpModel);
                // serialPort is still null when OpenSerialPort returned early before any port had
                // been opened. In that case nothing is written and nothing is logged.
                serialPort?.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                string toggleBarText = (string?)ResourceHelper.FindResource("string_label_writePortFail") + ", " +
                                       ex.Message;
                AddLod(new LogMsgModel()
                {
                    Message = toggleBarText,
                    SolidColorBrush = ColorRed
                });
            }
        }

        //读取数据
        public void Read(SerialPort sp)
        {
            // Invoke blocks the receiving thread until the UI thread runs this, so pending,
            // ParseData and the view model are only touched from the UI thread here.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Reads only what is buffered right now. Bytes that arrive later raise another
                    // DataReceived and are handled in a later call.
                    byte[] bytes = new byte[sp.BytesToRead];
                    sp.Read(bytes, 0, bytes.Length);
                    // Puts the leftover from the last read in front. For example, a pending [0x70,
                    // 0x05] followed by 6 new bytes gives an 8-byte buffer, so a complete frame
                    // can still be found.
                    bytes = pending.Concat(bytes).ToArray();

                    // 字节码帧解析
                    Queue<byte[]> queue = new Queue<byte[]>();
                    // If parsing fails, the whole read is dropped and one BoxErrorData line is
                    // logged.
                    try
                    {
                        queue = ParseData(bytes);
                    }
                    catch (Exception)
                    {
                        string toggleBarText =
                            (string?)ResourceHelper.FindResource("string_label_BoxErrorData");

                        AddLod(new LogMsgModel()
                        {
                            Message = toggleBarText,
                            SolidColorBrush = ColorRed
                        });

                        // Leaves only the lambda, skipping the dispatch of frames for this read.
                        return;
                    }

                    // 遍历
                    foreach (var buffer in queue)
                    {
                        // Each queued buffer holds exactly one frame, sized by its own length
                        // byte.
                        LcpModel lcpModel = lcp.FromByte(buffer);

                        // Only the command codes listed below are handled. A reply to
                        // CheckProblem's 0x77, or any other code, falls through with no log.
                        // Likewise, a Status value not listed under a case logs nothing.
                        switch (lcpModel.Cmd)
                        {
                            // Generic error reply: the localized label is followed by the
                            // ErrorCode the codec decoded.
                            case 0xFF: // 错误指令
                            {
                                string toggleBarText =
                                    (string?)ResourceHelper.FindResource("string_label_errorCode") +
                                    ": " + lcpModel.ErrorCode;

                                AddLod(new LogMsgModel()
                                {
                                    Message = toggleBarText,
                                    SolidColorBrush = ColorRed
                                });
                                break;
                            }
                            // 打开设备
                            case 0x80:
                            {
                                string toggleBarText =
                                    (string?)ResourceHelper.FindResource("string_label_turnOnDevice");

                                AddLod(new LogMsgModel()
                                {
                                    Message = toggleBarText,
                                    SolidColorBrush = ColorGray
                                });
                                break;
                            }
                            // 关闭设备
                            case 0x83:
                            {
                                string toggleBarText =
                                    (string?)ResourceHelper.FindResource("string_label_turnOffDevice");

                                AddLod(new LogMsgModel()
                                {
                                    Message = toggleBarText,
                                    SolidColorBrush = ColorGray
                                });
                                break;
                            }
                            // 读盒子信息
                            case 0x70:
                                // Status 0x01 means the box count is valid. Indices 1..BoxNum
                                // become the new BoxList; for example, BoxNum 3 gives [1, 2, 3],
                                // and 0 or less gives an empty list.
                                if (lcpModel.Status == 0x01)
                                {
                                    int n = lcpModel.BoxNum;

                                    List<int> boxIndexList = new List<int>();
                                    for (int i = 1; i <= n; i++)
                                    {
                                        boxIndexList.Add(i);
                                    }

                                    // Replaces the collection instead of changing it in place, so
                                    // the whole box list is rebuilt from this reply.
                                    viewModel.BoxList = new ObservableCollection<int>(boxIndexList);
                                }
                                else if (lcpModel.Status == 0x00)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxInfoNotSetBox");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }
                                else if (lcpModel.Status == 0x03)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxInfoError_03");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }
                                else if (lcpModel.Status == 0x04)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxInfoError_04");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }
                                else if (lcpModel.Status == 0x05)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxInfoError_05");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }
                                else if (lcpModel.Status == 0x06)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxInfoError_06");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }
                                else if (lcpModel.Status == 0x07)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxInfoError_07");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }
                                else if (lcpModel.Status == 0xFF)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxInfoSetting");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }

                                break;
                            // 设置矩阵
                            case 0x72:

                                // For the matrix reply, only 0x00 reports success in gray. 0x02 to
                                // 0x05 each map to their own red failure message.
                                if (lcpModel.Status == 0x00)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxSetMatrixOk_00");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorGray
                                    });
                                }
                                else if (lcpModel.Status == 0x02)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxSetMatrixFail_02");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }
                                else if (lcpModel.Status == 0x03)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxSetMatrixFail_03");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }
                                else if (lcpModel.Status == 0x04)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxSetMatrixFail_04");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }
                                else if (lcpModel.Status == 0x05)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_BoxSetMatrixFail_05");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }

                                break;
                            // 打开、关闭 中继
                            case 0x73:

                                // Status here is the relay state after the command. InRoute sends
                                // Status 0x01, whose reply is logged as routeOn; OutRoute sends
                                // 0x00, logged as routeOff.
                                if (lcpModel.Status == 0x00)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_routeOff");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorGray
                                    });
                                }
                                else if (lcpModel.Status == 0x01)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_routeOn");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorGray
                                    });
                                }
                                else if (lcpModel.Status == 0xF0)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_routeFail");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }

                                break;
                            // 打开、关闭 wifi
                            case 0x74:
                                // Here 0x00 maps to wifiOn and 0x01 to wifiOff, matching WifiUp
                                // sending Status 0x00 and WifiDown sending 0x01.
                                if (lcpModel.Status == 0x00)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_wifiOn");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorGray
                                    });
                                }
                                else if (lcpModel.Status == 0x01)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_wifiOff");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorGray
                                    });
                                }

                                break;
                            // 中继设置账号密码
                            case 0x75:
                                // Reply to SetRouteWifi: 0x00 is success, and 0xFC, 0xFE and 0xFF
                                // each name a different failure.
                                if (lcpModel.Status == 0x00)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_boxSetRouteOk");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorGray
                                    });
                                }
                                else if (lcpModel.Status == 0xfc)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_boxSetRouteFail_notConfigBox");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }
                                else if (lcpModel.Status == 0xfe)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_boxSetRouteFail_UnablePass");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }
                                else if (lcpModel.Status == 0xff)
                                {
                                    string toggleBarText =
                                        (string?)ResourceHelper.FindResource("string_label_boxSetRouteFail_ParamError");

                                    AddLod(new LogMsgModel()
                                    {
                                        Message = toggleBarText,
                                        SolidColorBrush = ColorRed
                                    });
                                }

                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches any failure while reading or decoding frames, such as one thrown by
                    // FromByte. Frames after the failing one in the same read are not handled.
                    string toggleBarText = (string?)ResourceHelper.FindResource("string_label_readPortFail") +
                                           ", " + ex.Message;

                    AddLod(new LogMsgModel()
                    {
                        Message = toggleBarText,
                        SolidColorBrush = ColorRed,
                    });
                }
            });
        }

        /// <summary>
        /// BeginInvoke queues the update and returns at once. That lets Send log while holding the
        /// page lock, and lets Read log from inside its own Invoke, without waiting on the UI
        /// thread.
        /// </summary>
        private void AddLod(LogMsgModel model)
        {
            // Send logs while it holds the page lock, so the log is not waited for.
            this.Dispatcher.BeginInvoke(() =>
            {
                viewModel.LogList.Add(model);
                if (viewModel.LogList.Count > 0)
                {
                    // Scrolls to the last item so the newest message stays in view.
                    ListView_Log.ScrollIntoView(ListView_Log.Items[ListView_Log.Items.Count - 1]);
                }
            });
        }

        /// <summary>
        /// Builds a red line from two-digit uppercase hex. For example, cmd 0x72 with status 0x09
        /// gives "72 &lt;label&gt; 09", using the label for the current language.
        /// </summary>
        private void AddUnKownStatusLog(int cmd, int status)
        {
            string cmdHex = cmd.ToString("X2");
            string statusHex = status.ToString("X2");
            string toggleBarText = $"{cmdHex} {BoxUnKnowStatus} {statusHex}";

            AddLod(new LogMsgModel()
            {
                Message = toggleBarText,
                SolidColorBrush = ColorRed
            });
        }

        /// <summary>
        /// Cuts a byte stream into frames. The byte after each frame's first byte holds a length L,
        /// and the whole frame is L + 3 bytes long. Frames are found by position alone; the first
        /// byte itself is not checked here. An empty buffer gives an empty queue and an empty
        /// pending.
        /// </summary>
        private Queue<byte[]> ParseData(byte[] buffer)
        {
            Queue<byte[]> queue = new Queue<byte[]>();

            // i is the start of the next frame not yet taken. When the loop ends, everything from
            // i onward is an incomplete frame.
            int i = 0;

            // A frame cut off at the end of the buffer is kept in pending, and the next read
            // completes it.
            while (i + 1 < buffer.Length && i + buffer[i + 1] + 3 <= buffer.Length)
            {
                // A length byte of 0 to 255 gives frames of 3 to 258 bytes. For example, with 9
                // bytes and a length byte of 2 at index 1, the first frame is bytes 0-4. If the
                // next length byte is 5, the next frame needs 8 bytes from index 5, and 5 + 8 > 9,
                // so the loop stops.
                int byteNum = buffer[i + 1] + 3;
                byte[] require = new byte[byteNum];
                Array.Copy(buffer, i, require, 0, byteNum);
                queue.Enqueue(require);

                i += byteNum;
            }

            // Keeps the tail from i onward for the next Read, which puts it in front of the new
            // bytes; in the example, the last 4 bytes.
            pending = buffer.Skip(i).ToArray();
            return queue;
        }

        /// <summary>
        /// Power-on command with only Cmd set; every other LcpModel field keeps its default.
        /// </summary>
        private void TurnOnDeviceBtnClick(object sender, RoutedEventArgs e)
        {
            LcpModel lcpModel = new LcpModel()
            {
                Cmd = 0x00
            };
            Send(lcpModel);
        }

        /// <summary>
        /// Power-off command, built the same way as power-on.
        /// </summary>
        private void TurnOffDeviceBtnClick(object sender, RoutedEventArgs e)
        {
            LcpModel lcpModel = new LcpModel()
            {
                Cmd = 0x03
            };
            Send(lcpModel);
        }

        /// <summary>
        /// Both size fields must be filled in. The preview input filter only lets digits reach
        /// them.
        /// </summary>
        public void SetMatrix(object sender, RoutedEventArgs e)
        {
            string Gw = TextBox_Gw.Text;
            string Gh = TextBox_Gh.Text;
            if (String.IsNullOrEmpty(Gw) || String.IsNullOrEmpty(Gh))
            {
                DialogHelper.ShowInfo("string_label_inputxy", null);

                return;
            }

            int gw = Int32.Parse(Gw);
            int gh = Int32.Parse(Gh);
            // The sync-group items are boxed ints, and this cast unboxes the selected one.
            int group = (int)ComboBox_SyncGroup.SelectedItem;

            LcpModel lcpModel = new LcpModel()
            {
                Cmd = 0x72,
                Status = 0x00,
                Gw = gw,
                Gh = gh,
                Group = group
            };
            Send(lcpModel);
        }

        /// <summary>
        /// Sends the 0x77 check command. Read has no case for its reply, so the result is not
        /// logged.
        /// </summary>
        public void CheckProblem(object sender, RoutedEventArgs e)
        {
            LcpModel lcpModel = new LcpModel()
            {
                Cmd = 0x77,
                Status = 0x00
            };
            Send(lcpModel);
        }

        /// <summary>
        /// Sends one relay-on command per selected box, pausing 1.5 s after each. The sleep runs on
        /// the UI thread, so the window is frozen and replies wait in Read's Invoke until the loop
        /// ends. For example, 3 boxes take about 4.5 s; "all boxes" sends a single command to 0xFF.
        /// </summary>
        public void InRoute(object sender, RoutedEventArgs e)
        {
            List<int> boxIndexList = GetBoxIndex();

            foreach (var boxIndex in boxIndexList)
            {
                LcpModel lcpModel = new LcpModel()
                {
                    Cmd = 0x73,
                    Status = 0x01,
                    BoxIndex = boxIndex
                };
                Send(lcpModel);

                Thread.Sleep(1500);
            }
        }

        /// <summary>
        /// Same sequence as InRoute, but with Status 0x00, which turns the relay off.
        /// </summary>
        public void OutRoute(object sender, RoutedEventArgs e)
        {
            List<int> boxIndexList = GetBoxIndex();

            foreach (var boxIndex in boxIndexList)
            {
                LcpModel lcpModel = new LcpModel()
                {
                    Cmd = 0x73,
                    Status = 0x00,
                    BoxIndex = boxIndex
                };
                Send(lcpModel);

                Thread.Sleep(1500);
            }
        }

        /// <summary>
        /// Sends one wifi command per selected box with Status 0x00, sleeping 1.5 s on the UI
        /// thread after each, as in InRoute.
        /// </summary>
        public void WifiUp(object sender, RoutedEventArgs e)
        {
            List<int> boxIndexList = GetBoxIndex();

            foreach (var boxIndex in boxIndexList)
            {
                LcpModel lcpModel = new LcpModel()
                {
                    Cmd = 0x74,
                    Status = 0x00,
                    BoxIndex = boxIndex
                };
                Send(lcpModel);

                Thread.Sleep(1500);
            }
        }

        /// <summary>
        /// Same as WifiUp, but with Status 0x01.
        /// </summary>
        public void WifiDown(object sender, RoutedEventArgs e)
        {
            List<int> boxIndexList = GetBoxIndex();

            foreach (var boxIndex in boxIndexList)
            {
                LcpModel lcpModel = new LcpModel()
                {
                    Cmd = 0x74,
                    Status = 0x01,
                    BoxIndex = boxIndex
                };
                Send(lcpModel);

                Thread.Sleep(1500);
            }
        }

        /// <summary>
        /// Both fields must be filled in. Their encoded byte lengths added together may not exceed
        /// the limit.
        /// </summary>
        public void SetRouteWifi(object sender, RoutedEventArgs e)
        {
            string wifiName = TextBox_WifiName.Text;
            string wifiPassword = TextBox_WifiPassword.Text;
            if (String.IsNullOrEmpty(wifiName) || String.IsNullOrEmpty(wifiPassword))
            {
                DialogHelper.ShowInfo("string_label_inputWifiPwd", null);

                return;
            }

            byte[] wifiNameBytes = MessageUtils.encodingString(Encoding.UTF8.BodyName, wifiName);
            byte[] wifiPasswordBytes = MessageUtils.encodingString(Encoding.UTF8.BodyName, wifiPassword);
            int limit = 247;
            
            // For example, a 20-byte name and a 230-byte password total 250 bytes, which is over
            // 247, so the dialog is shown and nothing is sent.
            if (wifiNameBytes.Length  + wifiPasswordBytes.Length > limit)
            {
                DialogHelper.ShowInfo("string_label_inputWifiPwdTooLong", null);

                return;
            }

            List<int> boxIndexList = GetBoxIndex();

            // Unlike the relay and wifi loops, these sends go back to back with no pause between
            // boxes.
            foreach (var boxIndex in boxIndexList)
            {
                LcpModel lcpModel = new LcpModel()
                {
                    Cmd = 0x75,
                    RouteAccount = wifiName,
                    RoutePassword = wifiPassword,
                    Status = 0x00,
                    BoxIndex = boxIndex
                };
                Send(lcpModel);
            }
        }

        // 查盒子属性
        public void GetBoxInfo()
        {
            // Without a detected port nothing is sent. This is also what makes PageLoad and the
            // hot-plug callback do nothing while no box is connected.
            if (viewModel.SerialPortModel == null)
            {
                return;
            }
            LcpModel lcpModel = new LcpModel()
            {
                Cmd = 0x70
            };
            Send(lcpModel);
        }

        /// <summary>
        /// Walks the visual tree depth first, collecting CheckBoxes in tree order. It does not look
        /// inside a CheckBox it finds. It returns an empty list while the panel has no visual
        /// children yet.
        /// </summary>
        private List<CheckBox> GetAllCheckBoxes(DependencyObject parent)
        {
            List<CheckBox> checkBoxes = new List<CheckBox>();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is CheckBox box)
                {
                    checkBoxes.Add(box);
                }
                else
                {
                    List<CheckBox> childResults = GetAllCheckBoxes(child);
                    checkBoxes.AddRange(childResults);
                }
            }

            return checkBoxes;
        }

        /// <summary>
        /// Returns [0xFF] when "all boxes" is chosen. Otherwise it returns the Content of each
        /// checked CheckBox, which must be a boxed int.
        /// </summary>
        private List<int> GetBoxIndex()
        {
            if (Convert.ToBoolean(RadioButton_AllBox.IsChecked))
            {
                // 全选 255，全选标识
                return new List<int>() { 0xFF };
            }

            List<int> boxes = GetAllCheckBoxes(WrapPanel_CheckBox)
                .Where(ch => Convert.ToBoolean(ch.IsChecked))
                .Select(ch => (int)ch.Content)
                .ToList();

            // The dialog is shown but the empty list is still returned, so the callers' loops send
            // nothing.
            if (boxes.IsNullOrEmpty())
            {
                DialogHelper.ShowInfo("string_label_checkedBox", null);
            }

            return boxes;
        }

        /// <summary>
        /// Unchecks every box CheckBox in the panel, no matter which radio button raised the event.
        /// </summary>
        private void RadioButtonChecked(object sender, RoutedEventArgs e)
        {
            // 指定盒子选中，清空其他的checkbox的状态
            List<CheckBox> checkBoxes = GetAllCheckBoxes(WrapPanel_CheckBox);

            foreach (var box in checkBoxes)
            {
                box.IsChecked = false;
            }
        }
    }
}
