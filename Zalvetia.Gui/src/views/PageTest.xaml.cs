/*
 * A WPF page that shows a playlist of sample entries in a DataGrid and lets the user reorder rows
 * by dragging them, with the wheel and the Up/Down keys scrolling the grid one line at a time. The
 * drag handlers share the page's playList collection and the last pointer position, so a drop
 * reorders the same collection the grid is bound to. Two button handlers build sample matrix
 * records, each with its devices laid out on a grid, and store them through a database context
 * from CsDbFactory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Zalvetia.Core.entity;
using Zalvetia.Gui.db;
using Zalvetia.Gui.helper;

namespace Zalvetia.Gui.views
{
    /// <summary>
    /// PageTest.xaml 的交互逻辑
    /// </summary>
    public partial class PageTest : Page
    {
        public PageTest()
        {
            // InitializeComponent creates dataGrid from the XAML, so it has to run before
            // initDataGridData assigns the grid's ItemsSource.
            InitializeComponent();
            initDataGridData();
            this.DataContext = this;
        }

        private void MouseWheelEventHandler(Object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Pointer position from the previous DragEnter call, relative to the row under the pointer
        /// then; it starts at (0,0) before any drag.
        /// </summary>
        private Point previousMousePos;


        /// <summary>
        /// Being observable lets the grid refresh on its own when Drop removes and re-inserts an
        /// item, with no rebinding.
        /// </summary>
        ObservableCollection<PlayListModel> playList = new ObservableCollection<PlayListModel>();
        public void initDataGridData()
        {
            // Starts at 1 and stops before 20, so the grid gets 19 entries whose sort and size
            // equal their number.
            for (int i = 1; i < 20; i++)
            {
                playList.Add(new PlayListModel { sort = i, name = (i.ToString() + "鼠标滚动了.mp4"), size = i, count = 1, status = 1 });
            }
            dataGrid.ItemsSource = playList;
        }

        private void toPageMatrix(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new PageMatrix());
        }

 
        /// <summary>
        /// BrushConverter parses a color name such as "Transparent" or a hex string into a Brush.
        /// </summary>
        Brush GetBrush(string color)
        {
            var c = new BrushConverter();
            return (Brush)c.ConvertFromString(color);
        }

        void SetRowBrush(System.Windows.Controls.DataGridRow row, Brush brush)
        {
            if (row != null)
            {//setting the background of grid to show the obvious row movement
                row.Background = brush;
            }
        }
        private void toPageCut(object sender, RoutedEventArgs e)
        {
        }



        private void AddMatrix1(object sender, RoutedEventArgs e)
        {
            CsDbContext db = CsDbFactory.CreateDbContext();

            // A 1-wide, 2-high matrix, so the two devices below take positions (1,1) and (1,2).
            MatrixModel matrix = new MatrixModel
            {
                MatrixName = "拼接1",
                DeviceType = "P65",
                Master = "CS_P65_000001",
                Gw = 1,
                Gh = 2,
                SyncId = 1,
                Wired = 1,
                Mode = 1
            };
            db.SaveMatrix(matrix);

            DeviceModel device1 = new DeviceModel
            {
                DeviceNo = "CS_P65_000001",
                DeviceType = "P65",
                Id = 0,
                Master = 0,
                Wired = 1,
                SyncId = 1,
                Mode = 1,
                Gw = 1,
                Gh = 2,
                PositionW = 1,
                PositionH = 1,
                MatrixId = matrix.MatrixId
            };
            DeviceModel device2 = new DeviceModel
            {
                DeviceNo = "CS_P65_000002",
                DeviceType = "P65",
                Id = 1,
                Master = 1,
                Wired = 1,
                SyncId = 1,
                Mode = 1,
                Gw = 1,
                Gh = 2,
                PositionW = 1,
                PositionH = 2,
                MatrixId = matrix.MatrixId
            };

            List<DeviceModel> deviceList = new List<DeviceModel>();
            deviceList.Add(device1);
            deviceList.Add(device2);
            // The devices are attached only after the first save and are stored by the
            // UpdateMatrix call that follows.
            matrix.Devices = deviceList;
            db.UpdateMatrix();
        }

        private void AddMatrix2(object sender, RoutedEventArgs e)
        {
            CsDbContext db = CsDbFactory.CreateDbContext();

            // A 2 by 2 matrix; the four devices fill it row by row as (1,1), (2,1), (1,2), (2,2),
            // with Id and Master running from 0 to 3.
            MatrixModel matrix = new MatrixModel
            {
                MatrixName = "拼接2",
                DeviceType = "P65",
                Master = "CS_P65_000001",
                Gw = 2,
                Gh = 2,
                SyncId = 1,
                Wired = 1,
                Mode = 1
            };
            db.SaveMatrix(matrix);

            DeviceModel device1 = new DeviceModel
            {
                DeviceNo = "CS_P65_000001",
                DeviceType = "P65",
                Id = 0,
                Master = 0,
                Wired = 1,
                SyncId = 1,
                Mode = 2,
                Gw = 2,
                Gh = 2,
                PositionW = 1,
                PositionH = 1,
                MatrixId = matrix.MatrixId
            };
            DeviceModel device2 = new DeviceModel
            {
                DeviceNo = "CS_P65_000002",
                DeviceType = "P65",
                Id = 1,
                Master = 1,
                Wired = 1,
                SyncId = 1,
                Mode = 1,
                Gw = 2,
                Gh = 2,
                PositionW = 2,
                PositionH = 1,
                MatrixId = matrix.MatrixId
            };
            DeviceModel device3 = new DeviceModel
            {
                DeviceNo = "CS_P65_000003",
                DeviceType = "P65",
                Id = 2,
                Master = 2,
                Wired = 1,
                SyncId = 1,
                Mode = 1,
                Gw = 2,
                Gh = 2,
                PositionW = 1,
                PositionH = 2,
                MatrixId = matrix.MatrixId
            };
            DeviceModel device4 = new DeviceModel
            {
                DeviceNo = "CS_P65_000004",
                DeviceType = "P65",
                Id = 3,
                Master = 3,
                Wired = 1,
                SyncId = 1,
                Mode = 1,
                Gw = 2,
                Gh = 2,
                PositionW = 2,
                PositionH = 2,
                MatrixId = matrix.MatrixId
            };


            List<DeviceModel> deviceList = new List<DeviceModel>();
            deviceList.Add(device1);
            deviceList.Add(device2);
            deviceList.Add(device3);
            deviceList.Add(device4);
            matrix.Devices = deviceList;
            db.UpdateMatrix();
        }

        private void AddMatrix3(object sender, RoutedEventArgs e)
        {
          
        }

        #region DataGrid拖拽
        private void DataGridRow_DragLeave(object sender, DragEventArgs e)
        {
        }
        private void DataGridRow_DragEnter(object sender, DragEventArgs e)
        {
            DataGridRow dataGridRow = sender as DataGridRow;
            if (dataGridRow != null)
            {
                int currentindex = dataGrid.Items.IndexOf(dataGridRow.DataContext);
                // The first and last rows return early, so the currentindex + 1 and currentindex -
                // 1 lookups below always stay inside Items.
                if (currentindex == 0) // 顶部
                    return;
               
                if (currentindex == dataGrid.Items.Count - 1) // 底部
                    return;

                Point mousePos = e.GetPosition(dataGridRow);
                // A positive difference means the pointer moved down since the last DragEnter, so
                // the next row is scrolled into view; a negative one shows the previous row,
                // letting a drag reach rows off screen.
                double diff = mousePos.Y - previousMousePos.Y;

                if (diff > 0.0)
                {
                    dataGrid.ScrollIntoView(dataGrid.Items[currentindex + 1]);
                }
                else if (diff < 0.0)
                {
                    dataGrid.ScrollIntoView(dataGrid.Items[currentindex - 1]);
                }
                previousMousePos = mousePos;
            }
        }
        private void DataGridRow_Drop(object sender, DragEventArgs e)
        {
            PlayListModel Target = ((DataGridRow)sender).DataContext as PlayListModel;
            // The dragged item arrives as the data object that MouseMove passed to DoDragDrop, so
            // this cast succeeds when the row item is a PlayListModel.
            PlayListModel Source = e.Data.GetData(typeof(PlayListModel)) as PlayListModel;

            int TargetIndex = dataGrid.Items.IndexOf(Target);
            int SourceIndex = dataGrid.Items.IndexOf(Source);

            // Nothing moves when the row is dropped on itself or when either item is not in the
            // grid, where IndexOf returns -1.
            if (TargetIndex != SourceIndex && TargetIndex >= 0 && SourceIndex >= 0)
            {
                playList.Remove(Source);
                // TargetIndex was taken before the removal. In [a,b,c,d,e,f,g], dropping c on f
                // gives [a,b,d,e,f,c,g], so c lands after f, while dropping f on c gives
                // [a,b,f,c,d,e,g], so f lands before c.
                playList.Insert(TargetIndex, Source);
            }
        }
        private void DataGridRow_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            //设置鼠标样式
            Mouse.OverrideCursor = Cursors.SizeAll;
            // Setting the override cursor and turning off default cursors keeps the move cursor
            // for the whole drag; MouseMove clears the override afterwards.
            e.UseDefaultCursors = false;
            e.Handled = true;

        }
        private void DataGridRow_MouseMove(object sender, MouseEventArgs e)
        {

            DataGridRow dataGridRow = sender as DataGridRow;
            if (dataGridRow != null && e.LeftButton == MouseButtonState.Pressed)
            {

                SetRowBrush(dataGridRow, GetBrush("Transparent"));//设置拖动后背景颜色
                // DoDragDrop does not return until the drag finishes, so the two lines after it
                // run only once the drop or cancel is done.
                DragDrop.DoDragDrop(dataGridRow, dataGridRow.Item, DragDropEffects.Move);
                // Clears the cursor override that GiveFeedback set during the drag.
                Mouse.OverrideCursor = null;
                SetRowBrush(dataGridRow, GetBrush("Transparent"));
            }
        }

        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive Delta means the wheel turned away from the user, so the grid scrolls up;
            // anything else scrolls down.
            if (e.Delta > 0)
                ScrollLine(false);
            else
                ScrollLine(true);
            // Marking the event handled stops the grid's own wheel scrolling, so each wheel event
            // moves exactly one line.
            e.Handled = true;

        }
        
        void ScrollLine(Boolean IsDown)
        {
            // The ScrollViewer is looked up under dataGrid through the helper on every call; if
            // none is found, nothing scrolls.
            var scrollViewer = CsVisualTreeHelper.FindVisualChild<ScrollViewer>(dataGrid);
            if (scrollViewer != null)
            {
                if (IsDown)
                    scrollViewer.LineDown();
                else
                    scrollViewer.LineUp();
            }
            return;
        }
        private void DataGrid_MosueDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 按上下方向键时逐行滚动
        /// </summary>
        private void DataGridRow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The key event is left unhandled, so the grid's default selection movement still runs
            // along with the line scroll.
            switch (e.Key)
            {
                case Key.Up: ScrollLine(false); break;
                case Key.Down: ScrollLine(true); break;
            }
        }

        /// <summary>
        /// 获取选中行
        /// </summary>
        DataGridRow GetSelectedRow()
        {
            if (dataGrid.SelectedItems.Count > 0)
            {
                // Only the first selected item is used, even when several rows are selected.
                object obj = dataGrid.SelectedItems[0];
                // ContainerFromItem yields null when no row has been generated for the item, such
                // as a row scrolled out of a virtualized grid, so callers can get null here even
                // with a selection.
                return dataGrid.ItemContainerGenerator.ContainerFromItem(obj) as DataGridRow;
            }
            else
                return null;
        }


        #endregion
    }
}
