/*
 * Runs a WPF window that searches recordings on an attached disk and exports them to files,
 * working through bc, which the code points at a local endpoint served by a helper process it
 * restarts at load. Loading fills the filters, restarts the helper and sends command 2; a zero
 * result adds the disk entry that searching needs. A search serializes the filter structs and
 * sends an open command, then a worker thread fetches results 50 rows at a time into
 * viewModel.VideoList through the Dispatcher and closes the query by queryId. Export copies
 * checked rows into viewModel.ExportList, and a background thread opens one stream per item,
 * writes a header and the read blocks to a file, then closes the stream. The fields bc, resp,
 * respLen, isPause and thread are shared between the UI thread and these workers, and bc is
 * recreated wherever a failure disposed it. Device-change messages either add the disk entry or
 * shut the program down, killing the helper by its saved id.
 */
namespace HDD_Tools
{
    using Evtador.Controls;
    using HDD_Tools.Properties;
    using HDD_Tools.Resources;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Threading;

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowView : Window
    {
        private ILog log = null;

        private IDialogWindow dw = null;

        /// <summary>
        /// Shared by the UI thread and the search and export workers. Several failure paths dispose
        /// it and set it to null, and each later user recreates it, with a 30-second timeout,
        /// before sending a command.
        /// </summary>
        private BscpClient bc = null;

        /// <summary>
        /// Set by PauseExportBtn_Click and cleared by StartExportBtn_Click. ExportVideo checks it
        /// before each item and GetStreamInfo checks it after each read.
        /// </summary>
        private bool isPause = false;

        /// <summary>
        /// Result of the last command 2 sent from SearchOpen; -1 means not yet sent. Once it is 0
        /// the command is not sent again. DiskInit does not update it, so the first search sends
        /// command 2 once more.
        /// </summary>
        private int isInit = -1;

        /// <summary>
        /// The export worker; null means none is running. StartExportBtn_Click starts one only
        /// while this is null, and ExportVideo and PauseExportBtn_Click set it back to null.
        /// </summary>
        private Thread thread = null;

        /// <summary>
        /// Stays true until Exit is confirmed. Window_Closing runs its own message and cleanup only
        /// while it is true, so the Shutdown called from Exit does not repeat them.
        /// </summary>
        private bool isWindowClose = true;

        /// <summary>
        /// Position in viewModel.ExportList of the item the export worker is handling.
        /// </summary>
        private int exportIndex = 0;

        /// <summary>
        /// Query handle taken from the last open response that had results. SearchClose sends a
        /// close only when it is 0 or more, and it is not reset after closing.
        /// </summary>
        private int queryId = -1;

        /// <summary>
        /// Response buffer, filled by ref by most commands. The search worker reads it after the
        /// open command has filled it and parses the result header from it.
        /// </summary>
        private byte[] resp = null;

        /// <summary>
        /// Length written by each command, paired with resp; a value above 0 is what the callers
        /// treat as a response having arrived.
        /// </summary>
        private int respLen = -1;

        /// <summary>
        /// Response buffer used only for command 2.
        /// </summary>
        private byte[] response = new byte[5];

        /// <summary>
        /// Status of the last stream open or read in the export worker.
        /// </summary>
        private int num = 0;

        /// <summary>
        /// Unit names indexed by how many times FormatBytes divided by 1024.
        /// </summary>
        private static string[] units = new string[] { "B", "KB", "MB", "GB", "TB", "EB", "ZB", "YB" };   

        private int page = 1;

        private string cardNum = string.Empty;

        /// <summary>
        /// Id of the helper process that DiskInit starts; every exit path kills the process with
        /// this id.
        /// </summary>
        private int processID = -1;

        private Process process = new Process();

        /// <summary>
        /// Zero point for time fields: GetSearchFetch adds a row's seconds to it, and ExportVideo
        /// turns BeginTime back into seconds since it.
        /// </summary>
        private DateTime beginAt = new DateTime(1970, 1, 1, 0, 0, 0);

 

        /// <summary>
        /// Data context of the window: VideoList holds the search results, ExportList the export
        /// queue, and IsVisiblity is set when a disk is present.
        /// </summary>
        private MainWindowViewModel viewModel = new MainWindowViewModel();
        private AutoResetEvent _autoResetEvent = new AutoResetEvent(false);

        public MainWindowView()
        {
            // Load runs last, after viewModel is the data context and log exists, because DiskInit
            // logs and sets viewModel.IsVisiblity.
            this.InitializeComponent();
            this.DataContext = viewModel; 
            dw =new DialogWindow();
            log = LogManager.GetLogger("MainWindowView");
            this.Load();
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        private void Load()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.ExportGrid.Visibility = Visibility.Collapsed;
            //视频类型
            cbmVideoType.ItemsSource = Enums.GetAllDescriptions(typeof(AlarmType));
            // SetSearchCond casts the selected item to KeyValuePair<int, string> and switches on
            // its Key, so an item must stay selected here.
            cbmVideoType.SelectedIndex = 0;
            cbmVideoType.DisplayMemberPath = "Value"; 
            //通道名称
            cmbChannelName.Items.Add(Resource.Pleaseselect);
            for (int i = 1; i <= 64; i++)
            {
                cmbChannelName.Items.Add(Resource.Channel + i);
            }         
            cmbChannelName.SelectedIndex = 0;
            //缺省时间
            dtBeginTime.Value = DateTime.Now.Date;
            dtEndTime.Value = DateTime.Now;

            // The disk entry is added to cbmDiskItems only when DiskInit's command succeeds, and
            // SearchBtn_Click refuses to search without a selection there.
            this.DiskInit();
        }

        /// <summary>
        /// 硬盘初始化
        /// </summary>
        private void DiskInit()
        {
            // Any running copy of the helper is killed first, so the instance started below is the
            // only one, and its id is saved for the exit paths.
            Process[] tempProcess = Process.GetProcessesByName("winfs");
            if (tempProcess != null)
            {
                foreach (Process p in tempProcess)
                {
                    p.Kill();
                }
            }
            // The helper runs hidden and without the shell, so no console window appears.
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.FileName = "winfs.exe";
            process.Start();
            processID = process.Id;
            // bc is created right after Start, without waiting for the helper. A connection or
            // command failure lands in the catch and shows the no-disk message.
            bc = new BscpClient("127.0.0.1", 11111);
            int rt = 0;
            try
            {
                // Command 2 returning 0 is taken as a detected disk. Any other value disposes bc
                // and clears it, so later searches and exports create a new one.
                rt = bc.ExecuteCommand(2, null, 0, ref response, ref respLen);
                //检测到硬盘
                if (rt == 0)
                {
                    cbmDiskItems.Items.Add(Resource.DiskMsg);
                    viewModel.IsVisiblity = true;
                    log.Error("检测到硬盘,初始化成功");
                }
                else
                {
                    bc.Dispose();
                    bc = null;
                    MessageBox.Show(Resource.NoDiskMsg, Resource.ErrorTitle, MessageBoxButton.OK);                  
                }
            }
            catch (Exception e)
            {
                bc.Dispose();
                bc = null;
                MessageBox.Show(Resource.NoDiskMsg, Resource.ErrorTitle, MessageBoxButton.OK);
                // Same cleanup as a non-zero result, with the exception message also written to
                // the log.
                log.Error("DiskInit()方法异常：" + e.Message);
            }
        }

        /// <summary>
        /// 导出button事件
        /// </summary>
        private void ExportPageVisibility()
        {
            // Toggles the export panel, widening the window to 890 to show it and narrowing it to
            // 540 to hide it; ExportBtn_Click uses the same 890 width when it shows the panel.
            if (this.ExportGrid.Visibility == Visibility.Collapsed)
            {
                this.Width = 890;
                this.ExportGrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.Width = 540;
                this.ExportGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Copies a struct into newly allocated unmanaged memory of Marshal.SizeOf bytes and
        /// returns the pointer. The caller owns that memory and must release it with
        /// Marshal.FreeHGlobal. Passing false means nothing already at the address is freed first.
        /// </summary>
        protected static IntPtr StructureToPtr(object struc)
        {
            IntPtr uBuf = Marshal.AllocHGlobal(Marshal.SizeOf(struc));
            try
            {
                Marshal.StructureToPtr(struc, uBuf, false);
            }
            finally
            {
            }
            return uBuf;
        }

        /// <summary>
        /// 设置搜索条件
        /// </summary>
        /// <returns></returns>
        private object SetSearchCond()
        {
            object reqs = null;
            // Each condition struct carries a key that tags its kind: 1 for the channel, 2 for the
            // time, 3 for the type and 4 for the disk, plus 7 for the card and 11 for IAList in
            // the advanced cases.
            ChannelList channel = new ChannelList();
            channel.key = (char)1;
            // Because of the placeholder at index 0, the selected index is the channel number
            // itself, from 1 to 64.
            channel.channel = (uint)cmbChannelName.SelectedIndex;
            DateTimeList dateTimeList = new DateTimeList();
            dateTimeList.key = (char)2;
            WpQryTime dateTime = new WpQryTime();
            DateTime transtionTime = new DateTime(1970, 1, 1, 0, 0, 0);
            DateTime beginTime = Convert.ToDateTime(dtBeginTime.Value);
            // The picker values are cast to whole seconds since 1970-01-01 with the 8 hours that
            // the list adds taken off, as ExportBtn_Click does. The uint cast means times before
            // 1970 cannot be represented.
            dateTime.startTime = (uint)(beginTime.AddHours(-8) - transtionTime).TotalSeconds;
            DateTime endTime = Convert.ToDateTime(dtEndTime.Value);
            // Same conversion for the end time. An empty picker gives DateTime.MinValue, and
            // taking 8 hours off that throws, which SearchBtn_Click reports as a failed search.
            dateTime.endTime = (uint)(endTime.AddHours(-8) - transtionTime).TotalSeconds;
            dateTimeList.time = dateTime;
            DiskList disk = new DiskList();
            disk.key = (char)4;
            // Disk 0 is the only disk these requests name.
            disk.disk = 0;
            TypeList type = new TypeList();
            type.key = (char)3;
            var videoType = (KeyValuePair<int, string>)cbmVideoType.SelectedItem;
            // Keys 1 to 8 and 11 are passed through unchanged; any other key, such as 0 or 9,
            // sends type 0.
            switch (videoType.Key)
            {
                case 1: type.type = 1; break;
                case 2: type.type = 2; break;
                case 3: type.type = 3; break;
                case 4: type.type = 4; break;
                case 5: type.type = 5; break;
                case 6: type.type = 6; break;
                case 7: type.type = 7; break;
                case 8: type.type = 8; break;
                case 11: type.type = 11; break;
                default: type.type = 0; break;
            }
            // Card searches (key 5) and key 11 add a fifth condition and use their own request
            // structs, so condCount is 5. Every other type sends the four conditions channel,
            // time, type and disk.
            if (videoType.Key == 5)
            {
                CardList cardNum = GetCardNum();
                reqs = new WpQryCardReq() { condCount = (char)5, channel = channel, time = dateTimeList, disk = disk, type = type, cardNo = cardNum };
            }
            else if (videoType.Key == 11)
            {
                IAList iaList = GetIAList();
                reqs = new WpQryIAReq() { condCount = (char)5, channel = channel, time = dateTimeList, disk = disk, type = type, iaList = iaList };
            }
            else
            {
                reqs = new WpQryReq() { condCount = (char)4, channel = channel, time = dateTimeList, type = type, disk = disk };
            }
            // The struct is returned boxed; callers size it with Marshal.SizeOf and serialize it
            // with BscpClient.StructToBytes.
            return reqs;
        }

        /// <summary>
        /// 获取卡号信息
        /// </summary>
        /// <returns></returns>
        private CardList GetCardNum()
        {
            // Builds the card condition from AdvanceMsg.cardMsg, one byte per character, in a
            // 32-byte buffer. A character above 255 makes Convert.ToByte throw OverflowException,
            // and more than 32 characters throw IndexOutOfRangeException; both reach the catch in
            // SearchBtn_Click. With no card text, atm.card keeps its default.
            CardList cardList = new CardList();
            cardList.key = (char)7;
            WpQryATM atm = new WpQryATM();
            if (!string.IsNullOrEmpty(AdvanceMsg.cardMsg))
            {
                byte[] cardNo = new byte[32];
                for (int i = 0; i < AdvanceMsg.cardMsg.Length; i++)
                {
                    cardNo[i] = Convert.ToByte(AdvanceMsg.cardMsg[i]);
                }
                atm.card = cardNo;
            }
            cardList.card = atm;
            if (!string.IsNullOrEmpty(AdvanceMsg.cardMsg))
            {
                // Only the length of the card text is logged, not the text itself.
                log.Error("卡号长度:" + AdvanceMsg.cardMsg.Length);
            }
            return cardList;
        }
        private IAList GetIAList()
        {
            // Wraps AdvanceMsg.capacityType, cast to char, as the condition with key 11.
            // SearchOpen resets capacityType to 0 after each search, so the value applies to one
            // search.
            IAList iaList = new IAList()
            {
                key = (char)11,
                ia = new WpQryIA()
                {
                    type = (char)AdvanceMsg.capacityType
                }
            };
            return iaList;
        }
        /// <summary>
        /// 检索条件开始
        /// </summary>
        private int SearchOpen()
        {
            // Builds the filter and sends the open command directly on bc, without the init check,
            // worker thread or UI handling of the byte[] overload. It returns the command status
            // and leaves the response in resp and respLen.
            object reqs = this.SetSearchCond();
            int sizeofReq = Marshal.SizeOf(reqs);
            byte[] req = new byte[sizeofReq];
            BscpClient.StructToBytes(reqs, req, 0);         
            int searchOpenNum = bc.ExecuteCommand(257, req, req.Length, ref resp, ref respLen);
            return searchOpenNum;
        }

        private void SearchOpen(byte[] req) 
        {
            // Sends the open command and hands the rest of the search to a worker thread. It runs
            // on the UI thread after SearchBtn_Click has disabled SearchBtn, and each path
            // re-enables it here or in GetSearchFetch. The finally clears the advanced card and
            // capacity conditions, so they apply to a single search.
            try
            {                
                // bc may have been cleared by DiskInit or by a failed export.
                if (bc == null)
                {
                    bc = new BscpClient("127.0.0.1", 11111);
                    bc.TimeOutMilliseconds = 30 * 1000;
                }
                // Command 2 is repeated on each search until it has returned 0 once.
                if (isInit != 0)
                {
                    isInit = bc.ExecuteCommand(2, null, 0, ref response, ref respLen);
                }
                if (isInit == 0)
                {        
                    // 打开检索条件开始
                    int num = bc.ExecuteCommand(257, req, req.Length, ref resp, ref respLen);  
                    // A zero status together with a non-empty response counts as a successful
                    // open; resp then holds the result header.
                    if (num == 0 && respLen > 0)
                    {
                        page = 1; 
                        //开启线程获取检索结果
                        Thread thread = new Thread((p) =>
                        {                          
                            this.GetSearchFetch(resp);
                            this.SearchClose();
                        });
                        thread.Start();
                    }
                    else
                    {
                        // A failed open clears the result list, and SearchClose then closes the
                        // stored queryId if one is set.
                        MessageBox.Show(Resource.NoSearchVideo, Resource.ErrorTitle, MessageBoxButton.OK);
                        viewModel.VideoList = new ObservableCollection<EvtItem>(); 
                        this.SearchClose();
                        this.SearchBtn.IsEnabled = true;
                    }
                }
                else
                {
                    // Command 2 did not return 0; the button is re-enabled without a message.
                    this.SearchBtn.IsEnabled = true;                   
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(Resource.SearchFail, Resource.ErrorTitle, MessageBoxButton.OK);
                this.SearchBtn.IsEnabled = true;
            }
            finally
            {
                AdvanceMsg.cardMsg = string.Empty;
                AdvanceMsg.capacityType = 0;
            }
        }

        /// <summary>
        /// 检索条件关闭
        /// </summary>
        private void SearchClose()
        {
            // Sends close command 259 with the stored query handle. It runs on the search worker
            // after fetching and on the UI thread in every exit path. It uses bc without a null
            // check, so a null bc throws, which its callers catch.
            if (queryId >= 0)
            {
                WpQryCloseReq req = new WpQryCloseReq();
                req.queryId = queryId;
                int sizeofReq = Marshal.SizeOf(req);
                byte[] tempReq = new byte[sizeofReq];
                BscpClient.StructToBytes(req, tempReq, 0);
                int searchCloseNum = bc.ExecuteCommand(259, tempReq, tempReq.Length, ref resp, ref respLen);
                log.Error("SearchClose关闭查询,queryCloseNum=" + searchCloseNum);
            }
        }

        /// <summary>
        /// 获取总页数
        /// </summary>
        /// <param name="totalEvt"></param>
        /// <returns></returns>
        private int GetPageCount(int totalEvt)
        {
            // Ceiling division by the page size of 50: 120 events give 2 + 1 = 3 pages, 100 give
            // 2, and 0 gives 0.
            int pageCount = 0;
            if (totalEvt % 50 == 0)
            {
                pageCount = totalEvt / 50;
            }
            else
            {
                pageCount = totalEvt / 50 + 1;
            }
            return pageCount;
        }

        /// <summary>
        /// 分批次获取检索数据
        /// </summary>
        /// <param name="resp"></param>
        private void GetSearchFetch(byte[] resp)
        {           
            // Runs on the search worker. The parameter resp hides the field: it is the open
            // response, parsed once into WpQryRes here, and then reused as the buffer for each
            // fetch response.
            byte[] tempReq=null;
            WpQryRes res = (WpQryRes)BscpClient.BytesToStruct(resp, 0, typeof(WpQryRes));       
            if (res.totalEvt > 0)
            {
                WpQryFetchReq req = new WpQryFetchReq();
                queryId = res.queryId;
                req.queryId = res.queryId;       
                // Each request asks for the total when it is below 50 and for 50 otherwise. For
                // 120 events, the last page still asks for 50 rows starting from row 100.
                if (res.totalEvt < 50)
                {
                    req.rowCnt = (int)res.totalEvt;
                }
                else
                {
                    req.rowCnt = 50;
                }
                // This local hides the respLen field, so fetch lengths do not change the field
                // that SearchClose passes later.
                int respLen = 0;
                // Replaced before the loop so the rows from the previous search are dropped.
                viewModel.VideoList = new ObservableCollection<EvtItem>();
                try
                {
                    // The page count is computed again on each pass. Example: 120 events give
                    // pages 0, 1 and 2 with rowId 0, 50 and 100.
                    for (int i = 0; i < GetPageCount((int)res.totalEvt); i++)
                    {
                        req.rowId = i * 50; //每次从哪开始取，初始为0
                        int nSize = Marshal.SizeOf(req);
                        tempReq = new byte[nSize];
                        BscpClient.StructToBytes(req, tempReq, 0);
                        int num = bc.ExecuteCommand(258, tempReq, tempReq.Length, ref resp, ref respLen);
                        // A non-zero status or an empty response shows the failure message for
                        // this page, and the loop still goes on to the next one.
                        if (num == 0 && respLen > 0)
                        {
                            WpQryFetchRes fetchRes = (WpQryFetchRes)BscpClient.BytesToStruct(resp, 0, typeof(WpQryFetchRes));            
                            // Rows are read up to rowCount. A page with no rows shows the no-video
                            // message, but the remaining pages are still requested.
                            if (fetchRes.total > 0 && fetchRes.rowCount != 0)
                            {
                                for (int j = 0; j < fetchRes.rowCount; j++)
                                {
                                    var evt = new EvtItem();
                                    // location holds the position on disk that ExportVideo later
                                    // sends back in its stream-open request.
                                    WpEvtLocalInfo tempInfo = fetchRes.rowList[j].location;
                                    LocalInfo info = new LocalInfo();                              
                                    evt.ID = fetchRes.rowList[j].id;
                                    evt.FileNo = fetchRes.rowList[j].id;
                                    evt.Channel = Resource.Channel + fetchRes.rowList[j].channel;
                                    evt.Resolution = this.FormatResolution(fetchRes.rowList[j].profile);
                                    evt.Type = this.FormatVideoType(fetchRes.rowList[j].type);
                                    // time is a number of seconds after beginAt, and the 8 hours
                                    // are added for display, so time 0 shows as beginAt plus 8
                                    // hours. ExportBtn_Click takes the 8 hours off again.
                                    TimeSpan ts = new TimeSpan(0, 0, (int)fetchRes.rowList[j].time);
                                    evt.BeginTime = (beginAt + ts).AddHours(8);                                  
                                    evt.Period = FormatTimeCN(fetchRes.rowList[j].period);
                                    evt.FileSize = FormatBytes(fetchRes.rowList[j].size);                             
                                    info.Period = fetchRes.rowList[j].period;                        
                                    info.ChannelNo = fetchRes.rowList[j].channel;
                                    info.EvenRound = tempInfo.isEvenRound;
                                    info.RecordBlockNo = tempInfo.recordBlockNo;
                                    info.RecordBlockOffset = tempInfo.recordBlockOffset;
                                    info.LogicPartNo = tempInfo.partNo;
                                    evt.Info = info;
                                    // Each row is handed to the UI thread; Dispatcher.Invoke
                                    // blocks this worker until the add has run.
                                    this.Dispatcher.Invoke(new Action(() => { viewModel.VideoList.Add(evt); }));
                                }
                            }
                            else
                            {
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    MessageBox.Show(Resource.NoSearchVideo, Resource.ErrorTitle, MessageBoxButton.OK);
                                    log.Error("未检索到数据:" + fetchRes.rowCount);
                                }));
                            }
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(() => { 
                                MessageBox.Show(Resource.SearchFail, Resource.ErrorTitle, MessageBoxButton.OK);
                                log.Error("检索失败:"+respLen);
                            }));                                                          
                        }
                    }
                }
                catch (Exception e)
                {
                    // Shows the message and logs the error for an exception during any page fetch;
                    // the finally below still re-enables the button.
                    MessageBox.Show(Resource.SearchFail, Resource.ErrorTitle, MessageBoxButton.OK);
                    log.Error("检索失败:" + respLen);
                }
                finally
                {
                    // SearchBtn is re-enabled after all pages, whatever happened. The thread
                    // started in SearchOpen then calls SearchClose.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.SearchBtn.IsEnabled = true;
                    }));
                }                            
            }
            else
            {
                // No events were found: on the UI thread the list is cleared, the total is logged
                // and the button is enabled again.
                this.Dispatcher.Invoke(new Action(() => { 
                    MessageBox.Show(Resource.NoSearchVideo, Resource.ErrorTitle, MessageBoxButton.OK);
                    viewModel.VideoList = new ObservableCollection<EvtItem>();
                    log.Error("未检索到数据:" + res.totalEvt);
                    this.Dispatcher.Invoke(new Action(() => { SearchBtn.IsEnabled = true; }));
                }));                        
            }           
        }

        /// <summary>
        /// 获取视频类型文案
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string FormatVideoType(char type)
        {
            // Maps the type code of a result row to its resource text. The codes match the Key
            // values that SetSearchCond sends; code 8 and any unlisted code show Resource.Unknow.
            string tempType = Resource.Unknow;
            switch ((short)type)
            {
                case 1:
                    tempType = Resource.WPQUERY_REC_T_MANUAL;
                    break;
                case 2:
                    tempType = Resource.WPQUERY_REC_T_DATE;
                    break;
                case 4:
                    tempType = Resource.AlarmInput;
                    break;
                case 3:
                    tempType = Resource.MotionDetect;
                    break;
                case 6:
                    tempType = Resource.VideoLoss;
                    break;
                case 7:
                    tempType = Resource.VideoCover;
                    break;
                case 11:
                    tempType = Resource.IntelligenceEvent;
                    break;
                case 5:
                    tempType = Resource.CardNumberEvent;
                    break;
                default:
                    tempType = Resource.Unknow;
                    break;
            }
            return tempType;
        }

        /// <summary>
        /// 获取分辨率文案
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        private string FormatResolution(char profile)
        {
            // Maps the profile code of a row to a resolution label; any unlisted code, including
            // 0, shows "- -".
            string pic = "- -";
            switch ((short)profile)
            {
                case 1:
                    pic = "QCIF";
                    break;
                case 2:
                    pic = "CIF";
                    break;
                case 3:
                    pic = "HALFD1";
                    break;
                case 4:
                    pic = "D1";
                    break;
                case 5:
                    pic = "DCIF";
                    break;
                case 11:
                    pic = "720I";
                    break;
                case 12:
                    pic = "720P";
                    break;
                case 13:
                    pic = "1080I";
                    break;
                case 14:
                    pic = "1080P";
                    break;
                case 15:
                    pic = "960H";
                    break;
                case 40:
                    pic = "1280*960";
                    break;
                case 41:
                    pic = "1600*1200";
                    break;
                case 43:
                    pic = "2048*960";
                    break;
                case 44:
                    pic = "640*480";
                    break;
                case 45:
                    pic = "1920*1024";
                    break;
                case 46:
                    pic = "800*600";
                    break;
                case 47:
                    pic = "1280*1024";
                    break;
                case 48:
                    pic = "320*180";
                    break;
                case 49:
                    pic = "320*240";
                    break;
                case 42:
                    pic = "1024*768";
                    break;
                case 50:
                    pic = "640*360";
                    break;
                case 51:
                    pic = "720*576";
                    break;
                case 52:
                    pic = "800*450";
                    break;
                default:
                    pic = "- -";
                    break;
            }
            return pic;
        }

        /// <summary>
        /// 文件大小格式化
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private static string FormatBytes(ulong bytes)
        {  
            // Divides by 1024 until the value is below 1024 and counts the divisions to pick the
            // unit. Zero shows "0 KB", and anything under 1024 bytes rounds up to "1 KB". KB
            // values are cut to a whole number: 1536 gives 1.5 and then "1 KB". Larger units keep
            // two decimals: 5242880 divides twice to 5 and gives "5.00 MB".
            double tempBytes = bytes;
            int i = 0;           
            if (tempBytes == 0)
            {
                return "0 " + units[1];
            }
            if (tempBytes < 1024)
            {
                return "1 " + units[1];
            }
            while (tempBytes >= 1024)
            {
                tempBytes /= 1024;
                i++;
            }
            if (i == 1)
                return ((int)(tempBytes * 100) / 100).ToString() + " " + units[i];
            else
                return (tempBytes * 100 / 100).ToString("0.00") + " " + units[i];
        }

        /// <summary>
        /// 时分秒格式化
        /// </summary>
        /// <param name="duration"></param>
        /// <returns></returns>
        public static string FormatTimeCN(ushort duration)
        {
            // Integer division gives whole parts. For example, 3725 gives "1:02:05"; the maximum,
            // 65535, gives "18:12:15".
            int h = duration / 3600;
            int m = (duration % 3600) / 60;
            int s = (duration % 3600) % 60;
            return string.Format("{0}:{1:00}:{2:00}", h, m, s);
        }

        /// <summary>
        /// 退出
        /// </summary>
        private void Exit()
        {
            // The confirmation callback does the shutdown. isWindowClose is cleared first, so
            // Window_Closing, raised by Shutdown, skips its own message and cleanup. The query is
            // closed, then the helper is killed by its saved id, each with errors ignored;
            // Shutdown is in the finally, so a failure does not prevent it.
            dw.ConfirmWnd(Resource.Exit, Resource.ExitMsg, (status) =>
            {
                if (status == ConfirmStatus.Confirmed)
                {
                    try
                    {
                        isWindowClose = false;
                        this.SearchClose();
                    }
                    catch (Exception e)
                    { }
                    finally
                    {
                        try
                        {
                            Process pro = Process.GetProcessById(processID);
                            pro.Kill();
                        }
                        catch { }                       
                        Application.Current.Shutdown();
                    }                   
                }
            });
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // Disabled at once so a second click cannot start another search; each return path
            // below, or in SearchOpen and GetSearchFetch, enables it again.
            this.SearchBtn.IsEnabled = false;
            try
            {
                DateTime? beginTime = dtBeginTime.Value;
                DateTime? endTime = dtEndTime.Value;
                // Comparing nullable values gives false when either one is empty, so an empty
                // picker passes this check.
                if (beginTime > endTime)
                {
                    MessageBox.Show(Resource.TimeMsg, Resource.ErrorTitle, MessageBoxButton.OK);
                    dtEndTime.Value = DateTime.Now;
                    this.SearchBtn.IsEnabled = true;
                    return;
                }
                // Index 0 is the channel placeholder, and cbmDiskItems has an item only when a
                // disk was detected.
                if (cmbChannelName.SelectedIndex == 0 || cbmDiskItems.SelectedIndex < 0)
                {
                    MessageBox.Show(Resource.DiskOrChannelMsg, Resource.ErrorTitle, MessageBoxButton.OK);
                    this.SearchBtn.IsEnabled = true;
                    return;
                }
                var reqs = this.SetSearchCond();
                int sizeofReq = Marshal.SizeOf(reqs);
                byte[] tempReq = new byte[sizeofReq];
                BscpClient.StructToBytes(reqs, tempReq, 0);
                // Exceptions from building the request, such as those from GetCardNum, come back
                // here and show the search-failed message.
                this.SearchOpen(tempReq);
            }
            catch (Exception ex)
            {
                this.log.Error("SearchBtn_Click异常():" + ex.Message);
                MessageBox.Show(Resource.SearchFail, Resource.ErrorTitle, MessageBoxButton.OK);
                this.SearchBtn.IsEnabled = true;
            }
        }

        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the export queue from the checked result rows and starts exporting at once,
            // showing the panel at the width ExportPageVisibility uses.
            if (viewModel != null && viewModel.VideoList != null && viewModel.VideoList.Count > 0)
            {
                this.Width = 890d;
                this.ExportGrid.Visibility = Visibility.Visible;
                viewModel.ExportList = new ObservableCollection<ExportItem>();
                foreach (var temp in viewModel.VideoList)
                {
                    if (temp.IsSelected)
                    {
                        ExportItem item = new ExportItem();
                        item.ID = temp.ID;
                        item.IsSelected = temp.IsSelected;                      
                        // The 8 hours added for display are taken off, so the seconds since
                        // beginAt that ExportVideo computes equal the row's original time value.
                        // The file name below still uses the displayed time.
                        item.BeginTime = temp.BeginTime.AddHours(-8);
                        item.Channel = temp.Channel;
                        item.FileSize = temp.FileSize;
                        item.Type = temp.Type;                       
                        item.State = Resource.Wait;
                        item.FileName = Resource.DiskMsg + '_' + temp.Channel + '_' + temp.Type + "_" + temp.BeginTime;
                        // LocalInfo is copied field by field, so the queued item does not share
                        // the result row's instance.
                        LocalInfo info = new LocalInfo();
                        info.Period = temp.Info.Period;
                        info.ChannelNo = temp.Info.ChannelNo;
                        info.EvenRound = temp.Info.EvenRound;
                        info.RecordBlockNo = temp.Info.RecordBlockNo;
                        info.RecordBlockOffset = temp.Info.RecordBlockOffset;
                        info.LogicPartNo = temp.Info.LogicPartNo;
                        item.Info = info;
                        viewModel.ExportList.Add(item);
                    }
                }
                // Called directly with the same event args; if an export thread is still running,
                // no new one is started.
                this.StartExportBtn_Click(this,e); 
            }
            else
            {
                MessageBox.Show(Resource.NoExportVideo, Resource.ErrorTitle, MessageBoxButton.OK);
            }
        }

        private void ExportPageBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ExportPageVisibility();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Runs for any close other than the confirmed Exit, with the same cleanup order as
            // Exit. The close is not cancelled on either path.
            if (isWindowClose)
            {
                MessageBox.Show(Resource.ExitMsg, Resource.Exit, MessageBoxButton.OK);
                try
                {
                    this.SearchClose();
                }
                catch (Exception ex)
                { }
                finally
                {
                    try
                    {
                        Process pro = Process.GetProcessById(processID);
                        pro.Kill();
                    }
                    catch { }                    
                    Application.Current.Shutdown();
                }                
            }
        }

        private void ExitBtn_Click(object sender, EventArgs e)
        {
            this.Exit();
        }

        private void AdvanceBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the advanced dialog modally with the selected type index. SetSearchCond later
            // reads AdvanceMsg.cardMsg and AdvanceMsg.capacityType.
            AdvanceView advance = new AdvanceView(cbmVideoType.SelectedIndex);
            advance.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            advance.ShowDialog();
        }

        private void ConfigBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the configuration dialog modally. GetStreamInfo reads
            // Settings.Default.ConfigSavePath when it builds the export folder.
            Configuration config = new Configuration();
            config.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            config.ShowDialog();
        }

        private void StartExportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Counts the unchecked queue items. When the list view is empty or no item is checked,
            // there is nothing to export.
            int num = 0;
            foreach (var temp in viewModel.ExportList)
            {
                if (!temp.IsSelected)
                {
                    num += 1;
                }            
            }
            if (this.exportLV.Items.Count == 0 || num == viewModel.ExportList.Count)
            {
                MessageBox.Show(Resource.NoExportVideo, Resource.ErrorTitle, MessageBoxButton.OK);
                return;
            }
            // Search, export and the list stay locked while exporting. ExportVideo unlocks them
            // when it ends, and PauseExportBtn_Click unlocks them when pausing.
            SearchBtn.IsEnabled =  viewModel.IsVisiblity = ExportBtn.IsEnabled = exportLV.IsEnabled = false;
            // Cleared before the worker starts; otherwise the loop in ExportVideo would stop
            // before the first item.
            this.isPause = false;
            try
            {
                if (bc == null)
                {
                    bc = new BscpClient("127.0.0.1", 11111);
                    bc.TimeOutMilliseconds = 30 * 1000;
                }
                //开启线程导出
                if (thread == null)
                {
                    thread = new Thread(ExportVideo);
                    // As a background thread it does not keep the process alive after Shutdown.
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            catch (Exception ex)
            {
                log.Error("StartExportBtn_Click()异常：" + ex.Message);
            }
        }

        private void PauseExportBtn_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set first so the loops in ExportVideo and GetStreamInfo can stop by
            // themselves. The one-second wait gives them time before the thread is aborted. The
            // client is disposed here only when no export thread uses it.
            this.isPause = true;
            Thread.Sleep(1 * 1000);
            // The controls are unlocked before the worker is stopped.
            SearchBtn.IsEnabled = exportLV.IsEnabled = ExportBtn.IsEnabled = viewModel.IsVisiblity = true;
            if (thread != null)
            {
                // Abort raises ThreadAbortException in the worker. ExportVideo resets it and,
                // since isPause is set, leaves its loop and runs its final UI update.
                thread.Abort();
                thread = null;
            }
            else if (bc != null)
            {
                bc.Dispose();
                bc = null;
            }
        }

        /// <summary>
        /// 导出任务
        /// </summary>
        private void ExportVideo()
        {
            // Items still checked from an earlier run are set back to waiting. Items that finished
            // were unchecked by GetStreamInfo and keep their state.
            foreach (var temp in viewModel.ExportList)
            {
                if (temp.IsSelected && temp.State != Resource.Wait)
                {
                    temp.State = Resource.Wait;
                }
            }
            exportIndex = 0;
            // The loop stops before the next item once isPause is set. Unchecked items are
            // skipped.
            for (; exportIndex < viewModel.ExportList.Count && !this.isPause; exportIndex++)
            {
                if (!viewModel.ExportList[exportIndex].IsSelected)
                { continue; }
                // A failure on an earlier item may have cleared bc.
                if (bc == null)
                {
                    bc = new BscpClient("127.0.0.1", 11111);
                    bc.TimeOutMilliseconds = 30 * 1000;
                }
                try
                {
                    WpStreamOpenReq reqStreamOpen = new WpStreamOpenReq();
                    reqStreamOpen.chNo = viewModel.ExportList[exportIndex].Info.ChannelNo;
                    reqStreamOpen.evtRound = viewModel.ExportList[exportIndex].Info.EvenRound;
                    reqStreamOpen.recBlkNo = viewModel.ExportList[exportIndex].Info.RecordBlockNo;
                    reqStreamOpen.recBlkOffset = viewModel.ExportList[exportIndex].Info.RecordBlockOffset;
                    DateTime beginTime = viewModel.ExportList[exportIndex].BeginTime;
                    // Times are seconds since beginAt, and eTime adds the recorded period.
                    // Example: a BeginTime one day after beginAt with Period 600 gives sTime 86400
                    // and eTime 87000.
                    reqStreamOpen.sTime = (uint)(beginTime - beginAt).TotalSeconds;
                    reqStreamOpen.eTime = (uint)((beginTime - beginAt).TotalSeconds + viewModel.ExportList[exportIndex].Info.Period);
                    reqStreamOpen.logicPartNo = viewModel.ExportList[exportIndex].Info.LogicPartNo;                  
                    int nSize = Marshal.SizeOf(reqStreamOpen);
                    byte[] req = new byte[nSize];
                    BscpClient.StructToBytes(reqStreamOpen, req, 0);
                    num = bc.ExecuteCommand(513, req, req.Length, ref resp, ref respLen);                
                    // An open counts as failed when the status is non-zero or no response came
                    // back. The item is marked failed, the client is reset, and the queue moves
                    // on.
                    if (num != 0 || respLen <= 0)
                    {
                        viewModel.ExportList[exportIndex].State = Resource.ExportFail;
                        log.Error("打开数据流读取失败,num=" + num);
                        bc.Dispose();
                        bc = null;
                        continue;
                    }
                    // openId is the stream handle that GetStreamInfo reads from and then closes.
                    WpStreamOpenRes streamOpenRes = (WpStreamOpenRes)BscpClient.BytesToStruct(resp, 0, typeof(WpStreamOpenRes));
                    log.Error("读取数据库句柄，openId="+streamOpenRes.openId);
                    this.GetStreamInfo(streamOpenRes.openId, viewModel.ExportList[exportIndex]);                                       
                }
                catch (ThreadAbortException){
                    // ResetAbort cancels the abort from PauseExportBtn_Click so the thread carries
                    // on past the loop to the re-enabling code; since isPause is set, the loop
                    // ends.
                    Thread.ResetAbort();                   
                }
                catch (Exception e)
                {
                    // The failed item is marked failed and the queue continues.
                    viewModel.ExportList[exportIndex].State = Resource.ExportFail;
                    this.log.Error("ExportVideo()方法异常:" + e.Message);
                }
            }
            // Cleared before the UI update so a new export can start. Invoke then waits for the UI
            // thread to re-enable the controls.
            this.thread = null;
            this.Dispatcher.Invoke(new Action(() => 
            {
                viewModel.IsVisiblity = ExportBtn.IsEnabled= exportLV.IsEnabled= SearchBtn.IsEnabled = true;
            }));
        }

        /// <summary>
        /// 获取文件头
        /// </summary>
        /// <returns></returns>
        protected virtual byte[] GetClipHeader()
        {
            // Builds the fixed header written at the start of each export file: a ClipHeader with
            // only meta set, text fields copied from the literals, and reserved and text arrays
            // left zero-filled, serialized to Marshal.SizeOf bytes. It is virtual, so a subclass
            // can supply a different header.
            ClipHeader clipHeader = new ClipHeader();           
            Meta meta = new Meta()
            {
                magicInfo = new MagicInfo()
                {
                    logo = "VALTATEC ".ToCharArray(),
                    res = new char[4]
                },
                sumInfo = new SumInfo()
                {
                    vendor = "BSX ".ToCharArray(),
                    res = new char[3]
                },
                netInfo = new NetInfo()
                {
                    res = new char[3]
                },
                textInfo = new TextInfo()
                {
                    host = new char[16],
                    keywords = new char[16],
                    title = new char[64],
                    user = new char[16]
                }
            };
            clipHeader.meta = meta;
            int nSize = Marshal.SizeOf(clipHeader);
            byte[] clip = new byte[nSize];
            BscpClient.StructToBytes(clipHeader, clip, 0);
            return clip;
        }

        /// <summary>
        /// 获取流信息
        /// </summary>
        /// <param name="openID">句柄</param>
        /// <param name="item">导出项</param>
        private void GetStreamInfo(int openID, ExportItem item)
        {
            // Writes one export item to a file: the header, then each block read from the open
            // stream, and finally the close for the stream. The folder is the HDDToolsDownload
            // folder under the application directory, or ConfigSavePath when set, plus today's
            // date, created if missing.
            string currentDate = DateTime.Today.ToString("yyyy-MM-dd");
            string tempPath = AppDomain.CurrentDomain.BaseDirectory + "HDDToolsDownload\\" + currentDate;
            if (!string.IsNullOrEmpty(Settings.Default.ConfigSavePath))
            {
                tempPath = Settings.Default.ConfigSavePath + "\\" + currentDate;
            }
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            // Hour, minute, second and millisecond are joined without padding to tell exports
            // apart: 9:05:03.007 gives "9537".
            string nowTime = DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString()+DateTime.Now.Millisecond.ToString();
            // The 8 hours are added back for the name, in yyyyMMddHHmmss form, after the channel
            // text.
            string fileName = item.Channel + "_" + item.BeginTime.AddHours(8).ToString("yyyyMMddHHmmss") + "_" + nowTime + ".evtador";
            tempPath = tempPath + "\\" + fileName;
            log.Error("导出文件保存路径为:" + tempPath);
            WpStreamReadReq reqStreamRead = new WpStreamReadReq();
            reqStreamRead.openId = openID;
            // Each read asks for up to 10240 bytes. The request never changes, so it is serialized
            // once and sent again on each pass.
            reqStreamRead.reqDataLen = 10240;
            int nSize = Marshal.SizeOf(reqStreamRead);
            byte[] req = new byte[nSize];
            BscpClient.StructToBytes(reqStreamRead, req, 0);             
            FileStream write = new FileStream(tempPath, FileMode.OpenOrCreate);
            try
            {
                byte[] clipHeader = this.GetClipHeader();
                // The header comes first, then the raw stream data; the item is marked as
                // exporting only after the header is written.
                write.Write(clipHeader, 0, clipHeader.Length);
                item.State = Resource.Exporting;
                while (true)
                {
                    num = bc.ExecuteCommand(514, req, req.Length, ref resp, ref respLen);
                    // A successful read with no data ends the stream: the item succeeds and is
                    // unchecked, so later runs skip it.
                    if (num == 0 && respLen == 0)
                    {
                        item.IsSelected = false;
                        item.State = Resource.ExportSucess;
                        log.Error("数据流读取未获取到数据respLen == 0");
                        break;
                    }
                    // Data is written only while not paused. If pause is set and a read returned
                    // data, the item is unchecked and marked failed, and its partial file stays on
                    // disk.
                    if (!this.isPause)
                    {
                        if (num == 0 && respLen > 0)
                        {
                            write.Write(resp, 0, respLen);
                        }
                    }
                    else if (this.isPause && respLen > 0)
                    {
                        item.IsSelected = false;
                        item.State = Resource.ExportFail;                       
                        break;
                    }
                    //读取结束
                    if (num == 0 && respLen > 0)
                    {
                        continue;
                    }
                    // A failed read ends the item as failed.
                    item.State = Resource.ExportFail;
                    log.Error("数据流读取失败,num=" + num);
                    break;
                }
            }
            catch (Exception e)
            {
                // On an exception bc is disposed and cleared, so the finally creates a new one to
                // send the close.
                item.State = Resource.ExportFail;
                this.log.Error("GetStreamInfo()方法异常:" + e.Message);
                if (bc != null)
                {
                    bc.Dispose();
                    bc = null;
                }
            }
            finally
            {
                // The file is closed and the close command is sent in every case, so the handle
                // from ExportVideo is released; a negative status is only logged.
                write.Close();
                if (bc == null)
                {
                    bc = new BscpClient("127.0.0.1", 11111);
                    bc.TimeOutMilliseconds = 30 * 1000;
                }
                //关闭
                WpStreamCloseReq reqStreamClose = new WpStreamCloseReq();
                reqStreamClose.openId = openID;
                int sizeofReq = Marshal.SizeOf(reqStreamClose);
                byte[] tempClose = new byte[sizeofReq];
                BscpClient.StructToBytes(reqStreamClose, tempClose, 0);
                int closeNum = bc.ExecuteCommand(516, tempClose, tempClose.Length, ref resp, ref respLen);
                if (closeNum < 0)
                {
                    log.Error("流数据关闭是否成功closeNum=" + closeNum);
                }
            }
        }

        private void DelExportBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes the checked queue items. The index advances only when nothing was
                // removed, because Remove shifts later items down: for [A checked, B checked, C],
                // A goes at 0, B moves to 0 and goes, C stays at 0, and i becomes 1.
                if (viewModel.ExportList != null && viewModel.ExportList.Count > 0)
                {
                    for (int i = 0; i < viewModel.ExportList.Count;)
                    {
                        if (viewModel.ExportList[i].IsSelected)
                        {
                            viewModel.ExportList.Remove(viewModel.ExportList[i]);
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("DelExportBtn_Click()方法异常:" + ex.Message);
            }
            finally
            {
                // Runs whether or not removal failed, re-enabling search and export.
                this.SearchBtn.IsEnabled = ExportBtn.IsEnabled = viewModel.IsVisiblity = true;
            } 
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window handle exists only from this point on, so the hook for WndProc is added
            // here rather than in the constructor.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
        }

        // 响应插入/拔出 设备事件
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Returns zero and leaves handled false, so every message also goes on to normal
            // handling.
            IntPtr result = IntPtr.Zero;

            // 537 is WM_DEVICECHANGE, and wParam carries the event type.
            if (msg == 537)//0x0219
            {
                switch (wParam.ToInt32())
                {
                    case 537:
                    case 0x0007://DBT_DEVNODES_CHANGED
                        break;
                    case 0x8000://DBT_DEVICEARRIVAL
                        // Offset 4 of the DEV_BROADCAST_HDR at lParam is dbch_devicetype, read
                        // only for arrival and removal events, which carry that header.
                        int arrivedDeviceType = Marshal.ReadInt32(lParam, 4);
                        if (arrivedDeviceType == 0x2)// DBT_DEVTYP_VOLUME 
                        {
                            DriveInfo[] drives = DriveInfo.GetDrives();
                            foreach (DriveInfo drive in drives)
                            {
                                // A fixed drive that is not ready is taken as the recorder disk.
                                // The first one found adds the disk entry, which Contains keeps
                                // from being added twice, and sets IsVisiblity.
                                if (drive.DriveType == DriveType.Fixed && !drive.IsReady)
                                {
                                    if (!this.cbmDiskItems.Items.Contains(Resource.DiskMsg))
                                    {
                                        this.cbmDiskItems.Items.Add(Resource.DiskMsg);
                                    }
                                    viewModel.IsVisiblity = true;
                                    break;
                                }
                            }
                        }
                        break;
                    case 0x8004://DBT_DEVICEREMOVECOMPLETE
                        int removedDeviceType = Marshal.ReadInt32(lParam, 4);
                        // count becomes 1 when such a drive is still present after the removal.
                        int count = 0;
                        if (removedDeviceType == 0x2)// DBT_DEVTYP_VOLUME    
                        {
                            DriveInfo[] drives = DriveInfo.GetDrives();
                            foreach (DriveInfo drive in drives)
                            {
                                if (drive.DriveType == DriveType.Fixed && !drive.IsReady)
                                {
                                    count += 1;
                                    break;
                                }
                            }
                        }
                        // A volume removal that leaves no fixed, not-ready drive means the
                        // recorder disk is gone; other removals are ignored.
                        if (removedDeviceType == 0x2 && count == 0)
                        {
                            // Same order as Exit: close the query, kill the helper by its saved
                            // id, and call Shutdown in the finally. isWindowClose is still true,
                            // so Window_Closing shows its message and repeats the cleanup.
                            MessageBox.Show("设备拔出,退出程序");
                            try
                            {
                                this.SearchClose();
                            }
                            catch (Exception ex)
                            { }
                            finally
                            {
                                try
                                {
                                    Process pro = Process.GetProcessById(processID);
                                    pro.Kill();
                                }
                                catch { }                              
                                Application.Current.Shutdown();
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            return result;
        }
    }
}
