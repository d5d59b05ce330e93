/*
 * Shows a dialog that lists the outputs of the module with ID 13000, split into pages and
 * searchable by name, and returns the name the user picks. On load it reads that module's bound
 * parameters from the server SDK in batches of 128 and unbinds those whose module has no name. It
 * then fills Items with the visible outputs whose type is in Type, sorted numerically by Index.
 * Items holds every candidate, iSearchCount holds the positions in Items of search matches, and
 * BindItems holds only the current page. Setting CurrentPageNum refills BindItems from one source
 * or the other, depending on IsSearchState.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Apps.Localization;
using Apps.XmlParser.ParamTab;
using VM.Controls;
using VM.Core;
using VM.PlatformSDKCS;

namespace Apps.XmlUI.ParamTab
{
    /// <summary>
    /// GlobalVariableSelectDlg.xaml 的交互逻辑
    /// </summary>
    public partial class GlobalVariableSelectDlg : BaseWindow
    {
        #region GlobalVarIO
        /// <summary>
        /// One list row. Name is the value returned as the selection. Index is the output index as
        /// text and must parse as an integer, because the load step sorts by int.Parse(Index).
        /// </summary>
        public class GlobalVarIO
        {
            public string Name { get; set; }

            public string Index { get; set; }
        }
        #endregion

        #region DependencyProperty

        /// <summary>
        /// Full list of candidates, replaced as a whole on load. Pages and search positions both
        /// index into it.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(ObservableCollection<GlobalVarIO>),
                typeof(GlobalVariableSelectDlg), new PropertyMetadata(null));

        /// <summary>
        /// Rows of the current page only. Paging and search clear and refill it rather than
        /// replacing it.
        /// </summary>
        public static readonly DependencyProperty BindItemsProperty =
            DependencyProperty.Register("BindItems", typeof(ObservableCollection<GlobalVarIO>),
                typeof(GlobalVariableSelectDlg), new PropertyMetadata(null));

        /// <summary>
        /// Number of all items or of search matches, set by InitPageData. It is 0 when a search
        /// finds nothing.
        /// </summary>
        public static readonly DependencyProperty ItemsTotalCountProperty =
            DependencyProperty.Register("ItemsTotalCount", typeof(int), typeof(GlobalVariableSelectDlg),
                new PropertyMetadata(0));

        /// <summary>
        /// Rows per page, default 10. When it is 0 or less, InitPageData leaves the page total at
        /// 0.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty =
            DependencyProperty.Register("PageCount", typeof(int), typeof(GlobalVariableSelectDlg),
                new PropertyMetadata(10));

        public ObservableCollection<GlobalVarIO> Items
        {
            get { return (ObservableCollection<GlobalVarIO>) GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public ObservableCollection<GlobalVarIO> BindItems
        {
            get { return (ObservableCollection<GlobalVarIO>) GetValue(BindItemsProperty); }
            set { SetValue(BindItemsProperty, value); }
        }

        public int ItemsTotalCount
        {
            get { return (int) GetValue(ItemsTotalCountProperty); }
            set { SetValue(ItemsTotalCountProperty, value); }
        }

        public int PageCount
        {
            get { return (int) GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }
        }

        #endregion

        /// <summary>
        /// When true, outputs already bound elsewhere are still offered in the list.
        /// </summary>
        private bool _isAllowRepeatedSelection = false;
        private int _CurrentPageNum = 0;

        /// <summary>
        /// Page number, counted from 1. The setter refills the page only when the value changes, so
        /// callers set it to 0 first. That makes InitPageData's later set to 1 count as a change. A
        /// value of 0 refills nothing.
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
                    if (!IsSearchState)
                    {
                        SetBindData();
                        return;
                    }

                    SetBindSearchData();
                }
            }
        }

        /// <summary>
        /// Page total from InitPageData. Every page before the last takes PageCount rows, and the
        /// last page takes whatever remains.
        /// </summary>
        private int totalPageNum = 0;
        private string _EmptyStatus = Collapsed;
        private const string Visiable = "Visible";
        private const string Collapsed = "Collapsed";

        public string EmptyStatus
        {
            get { return _EmptyStatus; }
            set
            {
                if (_EmptyStatus != value)
                {
                    _EmptyStatus = value;
                    OnPropertyChanged("EmptyStatus");
                }
            }
        }

        /// <summary>
        /// Collapsed when there is nothing to page through, and Visible otherwise.
        /// </summary>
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
        /// Chooses the source for a page: Items directly, or Items through the positions in
        /// iSearchCount. Those positions keep Items order.
        /// </summary>
        private bool IsSearchState = false;
        private List<int> iSearchCount = new List<int>();

        /// <summary>
        /// Set true only when a row was chosen. SelectedGlobalVar then holds that row's Name.
        /// </summary>
        public bool IsConfirm { get; set; }
        /// <summary>
        /// Type names an output must match. It must be set before the window loads; otherwise the
        /// lookup fails and the load's catch shows the warning.
        /// </summary>
        public string[] Type { get; set; }

        public static readonly DependencyProperty SelectedGlobalVarProperty =
            DependencyProperty.Register("SelectedGlobalVar", typeof (string), typeof (GlobalVariableSelectDlg),
                new PropertyMetadata(null));

        public string SelectedGlobalVar
        {
            get { return (string) GetValue(SelectedGlobalVarProperty); }
            set { SetValue(SelectedGlobalVarProperty, value); }
        }

        public GlobalVariableSelectDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the repeated-selection flag that the load filter checks.
        /// </summary>
        public GlobalVariableSelectDlg(bool isAllowRepeatedSelection)
        {
            InitializeComponent();
            this._isAllowRepeatedSelection = isAllowRepeatedSelection;
        }

        /// <summary>
        /// Both the button and every text change run the same search on the current text.
        /// </summary>
        private void SearchItem_OnClick(object sender, RoutedEventArgs e)
        {
            string itemName = SearchText.Text;
            SeearchItem(itemName);
        }

        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string itemName = SearchText.Text;
            SeearchItem(itemName);
        }

        /// <summary>
        /// Example: 23 items, PageCount 10, totalPageNum 3. Page 2 copies Items[10..19]. Page 3 is
        /// the last page, so it ends at Items.Count and copies Items[20..22].
        /// </summary>
        private void SetBindData()
        {
            if (CurrentPageNum <= 0)
            {
                return;
            }

            int iStartIndex = (CurrentPageNum - 1) * PageCount;
            int iEndIndex = (CurrentPageNum < totalPageNum) ? iStartIndex + PageCount : Items.Count;
            BindItems.Clear();
            for (int i = iStartIndex; i < iEndIndex; i++)
            {
                BindItems.Add(Items[i]);
            }
        }

        /// <summary>
        /// Same arithmetic, but each row is taken through iSearchCount. With matches [2, 5, 9] and
        /// PageCount 10, page 1 shows Items[2], Items[5] and Items[9].
        /// </summary>
        private void SetBindSearchData()
        {
            if (CurrentPageNum <= 0)
            {
                return;
            }

            int iStartIndex = (CurrentPageNum - 1) * PageCount;
            int iEndIndex = (CurrentPageNum < totalPageNum) ? iStartIndex + PageCount : iSearchCount.Count();
            BindItems.Clear();
            for (int i = iStartIndex; i < iEndIndex; i++)
            {
                BindItems.Add(Items[iSearchCount[i]]);
            }
        }

        /// <summary>
        /// Recomputes the counts and the empty and pager visibility for the active source, then
        /// jumps to page 1. Example: 20 items give 2 pages and 21 items give 3.
        /// </summary>
        private void InitPageData()
        {
            if (Items == null)
            {
                return;
            }

            int iCount = (IsSearchState) ? iSearchCount.Count : (Items.Count);
            if (iCount == 0)
            {
                EmptyStatus = "Visible";
                PageNumShowStatus = "Collapsed";
            }
            else
            {
                EmptyStatus = "Collapsed";
                PageNumShowStatus = "Visible";
            }
            int iTotalPageCount = 0;
            ItemsTotalCount = iCount;
            if (PageCount > 0)
            {
                if ((ItemsTotalCount % PageCount) > 0)
                {
                    iTotalPageCount = (ItemsTotalCount / PageCount) + 1;
                }
                else
                {
                    iTotalPageCount = (ItemsTotalCount / PageCount);
                }
            }
            totalPageNum = iTotalPageCount;
            CurrentPageNum = 1;
        }

        /// <summary>
        /// Empty text leaves search mode and restores the full list. Resetting CurrentPageNum to 0
        /// first makes InitPageData's move to page 1 refill the page.
        /// </summary>
        private void SeearchItem(string searchName)
        {
            if (Items == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(searchName))
            {
                if (IsSearchState)
                {
                    this.IsSearchState = false;
                }
                CurrentPageNum = 0;
                InitPageData();
                return;
            }

            this.IsSearchState = true;
            // The match is a case-sensitive substring test. GlobalVarIO compares by reference, so
            // IndexOf gives each matching row its own position.
            var itemList = Items.Where(x => x.Name.Contains(searchName)).Select(x => Items.IndexOf(x)).ToList();
            if (itemList.Count > 0)
            {
                CurrentPageNum = 0;
                ItemsTotalCount = 0;
                iSearchCount = itemList;
                InitPageData();
                EmptyStatus = "Collapsed";
            }
            else
            {
                // With no match, the page and the positions are cleared directly and InitPageData
                // is not called.
                BindItems.Clear();
                iSearchCount.Clear();
                ItemsTotalCount = 0;
                EmptyStatus = "Visible";
                PageNumShowStatus = "Collapsed";
            }
        }

        /// <summary>
        /// Closes even with no row selected, leaving IsConfirm false. Double-click, below, closes
        /// only when a row is selected.
        /// </summary>
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            var item = globalVarList.SelectedItem as GlobalVarIO;
            if (item != null)
            {
                SelectedGlobalVar = item.Name;
                IsConfirm = true;
            }
            Close();
        }

        private void globalVarList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = globalVarList.SelectedItem as GlobalVarIO;
            if (item != null)
            {
                SelectedGlobalVar = item.Name;
                IsConfirm = true;
                Close();
            }
        }

        private void globalVariableSelectDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Widens the window when the English language setting is active.
            if (AppLocalizationService.GetLang("Language") == "English")
            {
                this.Width = 490d;
            }

            // If this module is not found, Items stays null and the search and paging methods
            // return early.
            var globalModule = VmSolution.Instance.Modules.FirstOrDefault(x => x.ID == 13000u);
            if (globalModule != null)
            {
                // When outputs are missing or number four or fewer, the global variables' outputs
                // are added before they are read.
                if (globalModule.Outputs == null || globalModule.Outputs.Count <= 4)
                {
                    GlobalVarHelper.InitGlobalVarOutputIO(globalModule);
                }
                // Reads bound parameters in batches of up to 128, starting at iIndex, until iIndex
                // reaches nTotalNum. A name whose module ID maps to an empty module name goes to
                // strBind; any other name goes to strCommon.
                ImvsSdkDefine.IMVS_GET_BIND_GLOBALVAR_PARAM_INFO_LIST stGlobalVarInfo = new ImvsSdkDefine.IMVS_GET_BIND_GLOBALVAR_PARAM_INFO_LIST();
                try
                {
                    stGlobalVarInfo =
                        ServerSDKManager.serverSDKManager.mGlobalModuleManager.GetBindGlobalVarParam(
                            globalModule.ID, 0, 128)
                            .Value;
                    int iIndex = 0;
                    List<string> strCommon = new List<string>();
                    List<string> strBind = new List<string>();
                    var moduleList = VmSolution.Instance.GetAllModuleList();
                    while (iIndex < stGlobalVarInfo.nTotalNum)
                    {
                        for (int i = 0; i < stGlobalVarInfo.nNum; i++)
                        {
                            string strParamName =
                                StringUtil.UTF8GetString(stGlobalVarInfo.astBindGlobalVarList[i].strParamName);
                            var strModuleName = moduleList.astModuleInfo
                                .FirstOrDefault(
                                    x =>
                                        x.nModuleID ==
                                        stGlobalVarInfo.astBindGlobalVarList[i].stBindValue.stVariableValue.stModuleParam
                                            .nModuleId).strModuleName;

                            if (string.IsNullOrEmpty(strModuleName))
                            {
                                strBind.Add(strParamName);
                            }
                            else
                            {
                                strCommon.Add(strParamName);
                            }
                            iIndex++;
                        }
                        // A batch with no entries ends the loop, so it cannot spin when nTotalNum
                        // is never reached.
                        if (stGlobalVarInfo.nNum <= 0)
                            break;
                        if (iIndex < stGlobalVarInfo.nTotalNum)
                        {
                            try
                            {
                                stGlobalVarInfo =
                                    ServerSDKManager.serverSDKManager.mGlobalModuleManager.GetBindGlobalVarParam(
                                        globalModule.ID, iIndex, 128)
                                        .Value;
                            }
                            catch
                            {
                                // A failure on a later batch shows the warning and closes the
                                // dialog, leaving IsConfirm false.
                                DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_GlobalVariableGetModuleListERR"),
                                    MessageIcons.Warning);
                                this.Close();
                                return;
                            }
                        }
                    }
                    // Parameters in strBind are unbound from the matching IO of the global module.
                    foreach (string s in strBind)
                    {
                        var io = globalModule.GetIO(s);
                        if (io != null)
                        {
                            io.UnBindingGlobalVariable();
                        }
                    }
                    var allBindTargetVar = GlobalVarHelper.GetBindTargetVar();
                    Items = new ObservableCollection<GlobalVarIO>();
                    BindItems = new ObservableCollection<GlobalVarIO>();
                    foreach (var output in globalModule.Outputs)
                    {
                        if (!output.CustomVisibleA)
                        {
                            continue;
                        }
                        if (Type.Contains(output.TypeName))
                        {
                            // An output is offered only if it is visible, its type is in Type, and
                            // it is not one of the fTimeStamp names. It must also be unbound in
                            // both lists, unless repeated selection is allowed.
                            if (_isAllowRepeatedSelection || (!strCommon.Contains(output.Name)) && (!allBindTargetVar.Contains(output.Name)))
                            {
                                if (!VmModule.fTimeStamp.Contains(output.Name))
                                {
                                    GlobalVarIO var = new GlobalVarIO()
                                    {
                                        Name = output.Name,
                                        Index = output.Index.ToString()
                                    };
                                    Items.Add(var);
                                }
                            }
                        }
                    }
                    // Sorts numerically, so index 10 follows 9 rather than 1. A non-integer Index
                    // throws and the catch below handles it.
                    Items = new ObservableCollection<GlobalVarIO>(Items.OrderBy(x => int.Parse(x.Index)));
                    InitPageData();
                }
                catch
                {
                    // Any failure during loading shows the warning, but the dialog stays open.
                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_GlobalVariableGetModuleListERR"),
                        MessageIcons.Warning);
                }
            }
        }

        /// <summary>
        /// Empties the lists before closing. The caller reads only SelectedGlobalVar and IsConfirm
        /// afterwards.
        /// </summary>
        public override void Close()
        {
            Items?.Clear();
            BindItems?.Clear();
            iSearchCount?.Clear();
            base.Close();
        }
    }

    /// <summary>
    /// Colours list rows alternately by their container index: even rows #EBEBEB and odd rows
    /// #E0E0E0. The bound value must be a ListViewItem hosted in a ListView.
    /// </summary>
    public sealed class ListItemBackgroundConverter : System.Windows.Data.IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            var item = (ListViewItem)value;
            var listView = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
            int index = listView.ItemContainerGenerator.IndexFromContainer(item);
            if (index % 2 == 0)
            {
                return new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#EBEBEB"));
            }
            else
            {
                return new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#E0E0E0"));
            }
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: nothing is written back to the source.
            return Binding.DoNothing;
        }
    }
}
