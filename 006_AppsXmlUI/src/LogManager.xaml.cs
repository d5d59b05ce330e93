/*
 * A window that both records log entries and browses the system log file page by page. The static
 * logCreate writes an entry through LogHelper and appends it to the shared static logInfoShow
 * collection, capped at MAXLOGITEM items. Each instance reads SystemLog.log into sysytemLogList,
 * and a radio-button filter puts all entries or a single level into tempLogList. UpdatePageData
 * recomputes the page total and moves CurrentPageNum, whose setter calls SetBindData to refill
 * BindItems with the rows of that page from tempLogList. A wheel handler scrolls scrollViewer
 * manually unless the pointer is over a combo box.
 */
using Apps.Localization;
using Apps.Log;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Apps.XmlUI
{
    /// <summary>
    /// LogManager.xaml 的交互逻辑
    /// </summary>
    public partial class UILogManager : VM.Controls.BaseWindow, VMControls.Interface.ILogManager
    {
        /// <summary>
        /// Upper bound on logInfoShow; logCreate drops the oldest entries beyond it.
        /// </summary>
        const int MAXLOGITEM = 1000;
        public UILogManager(bool IsLoadLog = true)
        {
            InitializeComponent();
            DataGridType.Header = AppLocalizationService.GetLang("类别");
            DataGridTime.Header = AppLocalizationService.GetLang("时间");
            DataGridEvent.Header = AppLocalizationService.GetLang("事件");

            // BindItems must exist before GetLogFromFile runs, because the paging code clears and
            // fills it.
            BindItems = new ObservableCollection<LogContect>();
            // Passing false skips reading the file and leaves both lists empty.
            if (IsLoadLog)
            {
                GetLogFromFile();
            }
        }
        public static int logCreate(string logtype, string logevent, bool ifLang = true)
        {
            if (ifLang)
            {
                logevent = AppLocalizationService.GetLang(logevent);
            }
            // The three type names in the case labels select Info, Error and Warn. Any other
            // string, including null, is logged at Debug. The method always returns 0.
            switch (logtype)
            {
                case "信息":
                    LogHelper.pageCreateLog.Info(logevent);
                    break;
                case "错误":
                    LogHelper.pageCreateLog.Error(logevent);
                    break;
                case "警告":
                    LogHelper.pageCreateLog.Warn(logevent);
                    break;
                default:
                    LogHelper.pageCreateLog.Debug(logevent);
                    break;
            }
            LogContect lct = new LogContect();
            lct.LogInfoTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            lct.LogType = logtype;
            lct.LogEvent = logevent;
            logInfoShow.Add(lct);
            // Trims from the front, so the oldest entries go first. With 1001 items, i is 1 and
            // one RemoveAt(0) runs.
            if (logInfoShow.Count > MAXLOGITEM)
            {
                for (int i = logInfoShow.Count - MAXLOGITEM, j = 0; j < i; j++)
                {
                    logInfoShow.RemoveAt(0);
                }
            }
            return 0;
        }

        //用于主界面显示的日志数据源
        private List<LogContect> tempLogList = new List<LogContect>();
        //读取出的系统日志的数据源
        private List<LogContect> sysytemLogList = new List<LogContect>();
        /// <summary>
        /// 当前显示的日志内容是什么类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            string tem = sender.ToString();
            // Returns early until the XAML element logshow has been assigned, so Checked events
            // raised before that leave the lists alone.
            if (logshow is null)
                return;
            switch ((sender as FrameworkElement).Name)
            {
                case "radio_allinfo":
                    // This branch shares the same list object; the filtered branches build new
                    // lists. The filters compare against the level words "ERROR", "WARN" and
                    // "INFO" as parsed from the file, not against the type names used by
                    // logCreate.
                    tempLogList = sysytemLogList;
                    break;
                case "radio_err":
                    tempLogList = sysytemLogList.Where(p => p.LogType == "ERROR").ToList();
                    break;
                case "radio_warning":
                    tempLogList = sysytemLogList.Where(p => p.LogType == "WARN").ToList();
                    break;
                case "radio_info":
                    tempLogList = sysytemLogList.Where(p => p.LogType == "INFO").ToList();
                    break;
                default:
                    tempLogList = sysytemLogList;
                    break;
            }
            //重置分页控件的属性
            if (BindItems != null)
            {
                // UpdatePageData changes the page only when the total count differs, so
                // SetBindData also runs to refresh rows when two filters happen to have equal
                // counts.
                UpdatePageData(tempLogList);
                SetBindData(tempLogList);
            }
        }

        /// <summary>
        /// 获取文件日志
        /// </summary>
        public void GetLogFromFile()
        {
            try
            {
                string debug = LogHelper.deviceName;
                LogHelper.Info(string.Format("deviceId:{0}", LogHelper.deviceName));
                LogHelper.Info(string.Format("程序目录:{0}", AppDomain.CurrentDomain.BaseDirectory));
                string logPath = string.Empty;
                // A non-empty device name selects a per-device subfolder under log; otherwise the
                // shared log/UI path is used.
                if (!string.IsNullOrEmpty(debug))
                {
                    logPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format("log/{0}/UI/SystemLog.log", LogHelper.deviceName));
                    LogHelper.Info(string.Format("{0}", logPath));
                }
                else
                {
                    logPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log/UI/SystemLog.log");
                    LogHelper.Info(string.Format("{0}", logPath));
                }
                // If the file is missing, nothing is read and sysytemLogList keeps its previous
                // content.
                if (File.Exists(logPath))
                {
                    LogHelper.Info("进入读写系统日志！");
                    //创建文件流，然后让它来托管指定的文件
                    FileStream fs = new FileStream(logPath, FileMode.Open, FileAccess.Read);
                    //创建StreamReader对象 need:using System.IO;
                    StreamReader sr = new StreamReader(fs, Encoding.Default);
                    //清除日志列表
                    sysytemLogList.Clear();
                    //读取文件
                    string str;
                    // Only lines that begin with a timestamp become entries; other lines, such as
                    // continuation text, are skipped.
                    while ((str = sr.ReadLine()) != null)
                    {
                        LogContect lct = new LogContect();
                        //判断是否日志格式
                        if (Regex.IsMatch(str, @"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}"))
                        {
                            //分割时间
                            lct.LogInfoTime = str.Substring(0, 19);
                            //分割事件类型和内容
                            string[] Loginfo;
                            // Drops the 19-character timestamp and the character after it,
                            // collapses double spaces, and splits on spaces. The first token
                            // becomes the type and the remaining tokens are rejoined as the event;
                            // "INFO  started run" gives INFO and "started run".
                            Loginfo = str.Substring(20).Replace("  ", " ").Split(' ');
                            // A line with a single token is still added, with only its time set.
                            if (Loginfo.Count() > 1)
                            {
                                lct.LogType = Loginfo[0];
                                List<string> infos = new List<string>();
                                for (int i = 1; i < Loginfo.Count(); i++)
                                {
                                    infos.Add(Loginfo[i]);
                                }
                                lct.LogEvent = string.Join(" ", infos);
                            }
                            sysytemLogList.Add(lct);
                        }
                    }
                    //关闭文件流
                    fs.Close();
                    sr.Close();
                    //更新分页数据
                    UpdatePageData(sysytemLogList);  //使用完整日志更新分页，主界面日志初始化是第一页的数据
                }
            }
            catch (Exception exp)
            {
                // Errors are logged and swallowed, so the constructor still completes.
                LogHelper.Error("读取Systemlog失败," + exp.Message);
            }
        }
        /// <summary>
        /// 获取指定属性参数的过滤器
        /// </summary>
        private ICollectionView GetFamilyView()
        {
            // Returns null when no LogContect resource with the key LogType is found.
            LogContect location = TryFindResource("LogType") as LogContect;
            if (location == null)
                return null;

            return CollectionViewSource.GetDefaultView(location);
        }
        /// <summary>
        /// Instance entry point for the ILogManager interface; it delegates to the static method,
        /// so all windows share one collection.
        /// </summary>
        public int LogCreate(string logtype, string logevent, bool ifLang = true)
        {
            return UILogManager.logCreate(logtype, logevent, ifLang);
        }
        #region 数据
        public static ObservableCollection<LogContect> logInfoShow = new LockObservableCollection<LogContect>();
        #endregion

        #region 分页控件
        /// <summary>
        /// Rows of the current page, shown in the grid and rebuilt by SetBindData.
        /// </summary>
        public ObservableCollection<LogContect> BindItems
        {
            get { return (ObservableCollection<LogContect>)GetValue(BindItemsProperty); }
            set { SetValue(BindItemsProperty, value); }
        }
        public static readonly DependencyProperty BindItemsProperty =
            DependencyProperty.Register("BindItems", typeof(ObservableCollection<LogContect>), typeof(UILogManager), new PropertyMetadata(null));

        /// <summary>
        /// Count of the list last passed to UpdatePageData; a change in this count is what triggers
        /// a page recalculation.
        /// </summary>
        public int ItemsTotalCount
        {
            get { return (int)GetValue(ItemsTotalCountProperty); }
            set { SetValue(ItemsTotalCountProperty, value); }
        }
        public static readonly DependencyProperty ItemsTotalCountProperty =
            DependencyProperty.Register("ItemsTotalCount", typeof(int), typeof(UILogManager), new PropertyMetadata(0));

        // 当前页码
        private int _CurrentPageNum = 0;
        /// <summary>
        /// Page numbers are 1-based, and 0 means no page is selected. Any change refills BindItems
        /// from tempLogList.
        /// </summary>
        public int CurrentPageNum
        {
            get { return _CurrentPageNum; }
            set
            {
                if (_CurrentPageNum != value)
                {
                    _CurrentPageNum = value;

                    OnPropertyChanged("CurrentPageNum");
                    SetBindData(tempLogList);
                }
            }
        }
        //总页面数
        private int totalPageNum = 0;
        //页面展示类型
        public enum PageShowType
        {
            ShowFirstPage = 0,
            NoChange = 1,
            ImmediateChange = 2
        }
        //分页控件相关设置
        public string _PageNumShowStatus = Visiable;
        public string PageNumShowStatus
        {
            get { return _PageNumShowStatus; }
            set
            {
                if (_PageNumShowStatus != value)
                {
                    _PageNumShowStatus = value;
                    OnPropertyChanged("PageNumShowStatus");
                }
            }
        }

        /// <summary>
        /// Rows per page. Its setter resets CurrentPageNum and ItemsTotalCount to 0 so that
        /// UpdatePageData sees a changed total and recomputes the pages.
        /// </summary>
        private int _pageCount = 12;
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                if (_pageCount != value)
                {
                    _pageCount = value;
                    OnPropertyChanged("PageCount");
                    CurrentPageNum = 0;
                    ItemsTotalCount = 0;
                    UpdatePageData(tempLogList);
                }
            }
        }
        const string Visiable = "Visible";
        const string Collapsed = "Collapsed";
        /// <summary>
        /// Serializes UpdatePageData.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// 根据数据更新分页控件的属性TOTAL和CURRENT
        /// </summary>
        /// <param name="logContects"></param>
        /// <param name="type"></param>
        private void UpdatePageData(List<LogContect> logContects, PageShowType type = PageShowType.ImmediateChange)
        {
            lock (_lock)
            {
                int count = logContects.Count;
                // An empty list hides the pager and clears the grid.
                if (count > 0)
                {
                    PageNumShowStatus = Visiable;
                }
                else if (count == 0)
                {
                    PageNumShowStatus = Collapsed;
                    BindItems.Clear();
                }

                if (ItemsTotalCount != count)
                {
                    int pageCount = 0;
                    //总数据量不同，则更改总数量
                    ItemsTotalCount = count;
                    //计算总页数
                    if (PageCount > 0)
                    {
                        // Rounds up: 30 items at 12 per page give 2 remainder 6, so 3 pages. A
                        // PageCount of 0 or less leaves 0 pages.
                        if (ItemsTotalCount % PageCount > 0)
                        {
                            pageCount = ItemsTotalCount / PageCount + 1;
                        }
                        else
                        {
                            pageCount = ItemsTotalCount / PageCount;
                        }
                    }
                    totalPageNum = pageCount;
                    //更新当前页的数据到最新的总页数中
                    if (type == PageShowType.ShowFirstPage && pageCount > 0)
                    {
                        CurrentPageNum = 1;
                    }
                    else if (type == PageShowType.NoChange)
                    {
                        if (CurrentPageNum > pageCount)
                        {
                            CurrentPageNum = pageCount;
                        }
                    }
                    else
                    {
                        // The default ImmediateChange jumps to the last page; for 30 items at 12
                        // per page that is page 3.
                        CurrentPageNum = pageCount;
                    }
                }
            }
        }
        /// <summary>
        /// 根据当前页面的编码更新绑定到DATAGRID的数据
        /// </summary>
        /// <param name="logContects"></param>
        private void SetBindData(List<LogContect> logContects)
        {
            // Page 0 or below leaves BindItems untouched.
            if (CurrentPageNum <= 0)
                return;

            int startIndex = (CurrentPageNum - 1) * PageCount;
            // Only the last page runs to the end of the list. With 12 per page and 3 pages over 30
            // items, page 2 covers indexes 12 to 23 and page 3 covers 24 to 29.
            int endIndex = CurrentPageNum < totalPageNum ? startIndex + PageCount : logContects.Count;
            //更新反向绑定的集合数据，可触发DATAGRID改变
            BindItems.Clear();
            //追加碎片数据
            for (int i = startIndex; i < endIndex; i++)
            {
                // Guards against page bounds that extend past the list.
                if (i < logContects.Count) BindItems.Add(logContects[i]);
            }
        }
        #endregion
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            bool exit = false;
            UIElement ui = sender as UIElement;
            // Hit-tests at the pointer, skipping adorner layers. Reaching a ComboBox sets exit so
            // that the wheel stays with that control.
            VisualTreeHelper.HitTest(ui, target =>
            {
                if (target is System.Windows.Documents.AdornerLayer) return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                else if (target is System.Windows.Controls.ComboBox)
                {
                    exit = true;
                    return HitTestFilterBehavior.Stop;
                }
                return HitTestFilterBehavior.Continue;
            }, result => HitTestResultBehavior.Stop, new PointHitTestParameters(e.GetPosition(ui)));
            if (exit) return;

            var scrollViewer = this.scrollViewer;
            if (scrollViewer == null) return;

            // The integer delta is halved before Abs, so a 120 notch moves 60. From offset 100,
            // +120 scrolls to 40 (not below 0), and -120 scrolls to 160, capped at
            // ScrollableHeight.
            double v = Math.Abs(e.Delta / 2);
            double target1 = 0;
            if (e.Delta > 0)
            {
                target1 = Math.Max(0, (double)(scrollViewer.VerticalOffset - v));
            }
            else
            {
                target1 = Math.Min(scrollViewer.ScrollableHeight, scrollViewer.VerticalOffset + v);
            }
            // The event is marked handled only when the offset actually changes, so at the top or
            // bottom it keeps routing.
            if (target1 != scrollViewer.VerticalOffset)
            {
                scrollViewer.ScrollToVerticalOffset(target1);
                e.Handled = true;
            }
        }
    }
}
