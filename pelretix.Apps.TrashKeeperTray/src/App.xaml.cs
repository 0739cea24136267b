/*
 * Runs the tray application. A named mutex allows only one instance, and Initialize then builds
 * settings, keeper, icons, menu, schedule and display strings in a fixed order. The tray menu and
 * a double-click open the about and preference windows, or start and abort a keeping run. A
 * schedule timer polls on an interval and starts a run once the stored next time has passed.
 * Keeper events are logged, switch the Start/Stop menu text and run or stop an icon animation
 * timer. Accepted preferences are applied to the keeper, schedule and language, then saved to user
 * settings and to the per-user Run registry value.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;

using System.Diagnostics;
using System.Timers;

using Microsoft.Win32;

using pelretix.Libs.Diagnostics;
using pelretix.Libs.Language;
using pelretix.Libs.WinApi;
using pelretix.Utils.RecycleBin;

namespace pelretix.Apps.TrashKeeperTray
{
  using Shell32 = pelretix.Libs.WinApi.Shell32;

  // アプリケーションのエントリーポイントを提供します。
  public partial class App
  {
    #region [Win32Registry]
    //----------------------------------------------------------------------------
    /// <summary>
    /// 自動実行登録のパス
    /// </summary>
    private const string _RunRegKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
    
    /// <summary>
    /// 自動実行登録の名称
    /// </summary>
    private const string _RunRegValName = @"Lanvotro Trash Keeper";
    #endregion

    /// <summary>
    /// 起動時に清掃を開始するか？
    /// </summary>
    private bool _startAtExec;
    
    /// <summary>
    /// アプリアイコン
    /// </summary>
    private Icon _appIcon;
    
    /// <summary>
    /// スケジュール発動中のアプリアイコン
    /// </summary>
    private Icon _appScheIcon;

    /// <summary>
    /// Windows タスクトレイコントロール
    /// </summary>
    private NotifyIcon _tray;

    /// <summary>
    /// メニュー[アバウト...]
    /// </summary>
    private ToolStripMenuItem _menuItemAbout;

    /// <summary>
    /// メニュー[ヘルプ]
    /// </summary>
    private ToolStripMenuItem _menuItemHelp;

    /// <summary>
    /// メニュー[開始]
    /// </summary>
    private ToolStripMenuItem _menuItemStart;

    /// <summary>
    /// メニュー[終了]
    /// </summary>
    private ToolStripMenuItem _menuItemExit;

    /// <summary>
    /// メニュー[設定...]
    /// </summary>
    private ToolStripMenuItem _menuItemPref;

    /// <summary>
    /// アプリアイコンのアニメーションフレーム
    /// </summary>
    private List<Icon> _animationIconList;

    /// <summary>
    /// ゴミ箱管理
    /// </summary>
    private TrashKeeper _keeper;

    /// <summary>
    /// スケジュール管理の定期実行タイマー
    /// </summary>
    private System.Timers.Timer _scheduleTimer;

    /// <summary>
    /// Milliseconds between schedule checks. LoadConfig replaces this with the
    /// ScheduleTimerInterval setting before InitializeSchedule creates the timer, so the
    /// initializer only counts if that order changes.
    /// </summary>
    private int _scheduleTimerInterval = 15000;//15s

    /// <summary>
    /// スケジュール管理
    /// </summary>
    private Schedule _schedule;

    /// <summary>
    /// 次回スケジュール時刻
    /// </summary>
    private DateTime _nextDateTime = DateTime.MaxValue;

    /// <summary>
    /// アニメーションの定期更新タイマー
    /// </summary>
    private System.Timers.Timer _animationTimer;

    /// <summary>
    /// Milliseconds between animation frames. LoadConfig overwrites it from AnimationTimerInterval
    /// before InitializeIcons creates the timer.
    /// </summary>
    private int _animationTimerInterval = 300;//0.3s

    /// <summary>
    /// ローカライズ対応
    /// </summary>
    private DisplayStringGroup _dsGroup;

    /// <summary>
    /// 現在使用中のローカライズ文字列
    /// </summary>
    private DisplayString _ds;

    /// <summary>
    /// 当アプリケーションのレジストリ登録パス
    /// </summary>
    private string _startupPath;

    /// <summary>
    /// アプリケーションの多重起動を抑止するミューテックス
    /// </summary>
    private System.Threading.Mutex _mutex;

    /// <summary>
    /// File count for the current run. The Started handler zeroes it, the Validate and Prepared
    /// handlers both add to it, and it is shown in the Prepared log entry.
    /// </summary>
    private int _totalFiles;
    /// <summary>
    /// Number written into each Deleted log entry. The Prepared handler resets it to 0, and the
    /// post-increment makes the first deleted item number 0.
    /// </summary>
    private int _currentNum;

    /// <summary>
    /// Grows by one per animation tick and is taken modulo the frame count. With 16 frames, tick 16
    /// shows p01 again.
    /// </summary>
    private int _animationIndex;

    private void Application_Startup(object sender, StartupEventArgs e)
    {
      Log.WriteEntry("ixvafen", "Application_Startup", EventLogEntryType.Information, 0);
      try
      {
        _mutex = new Mutex(false, "817A4E4F-385F-4B32-ABA8-C6C0055C25DB");
        // Waiting with a zero timeout only checks whether another process already owns the mutex.
        // The first instance keeps ownership until Application_Exit, and any later one shuts down
        // at once.
        if (_mutex.WaitOne(0, false) == false)
        {
          // Disposing and nulling the mutex this process does not own lets Application_Exit skip
          // ReleaseMutex, which throws for a mutex that is not owned.
          _mutex.Dispose();
          _mutex = null;
          this.Shutdown();
        }
        else
        {
          this.Initialize();
        }
      }
      catch (Exception ex)
      {
        // Any failure during startup or initialization is logged as an error and ends the
        // application instead of leaving a half-built tray.
        Log.WriteEntry("ixvafen", ex.ToString(), EventLogEntryType.Error, 0);
        this.Shutdown();
      }
    }
    private void Application_Exit(object sender, ExitEventArgs e)
    {
      // The keeper and tray go first, and the mutex is released afterwards so that a new instance
      // can start only once this one has torn down.
      this.Uninitialize();
      if (_mutex != null)
      {
        _mutex.ReleaseMutex();
        _mutex = null;
      }
      Log.WriteEntry("ixvafen", "Application_Exit", EventLogEntryType.Information, 0);
    }

    /// <summary>
    /// Reads the timer intervals and the start-at-launch flag from settings. It also copies the
    /// per-user Run registry value into _startupPath; a missing value gives null, which the
    /// preference dialog shows as startup off.
    /// </summary>
    private void LoadConfig()
    {
      _scheduleTimerInterval = TrashKeeperTray.Properties.Settings.Default.ScheduleTimerInterval;
      _animationTimerInterval = TrashKeeperTray.Properties.Settings.Default.AnimationTimerInterval;
      _startAtExec = TrashKeeperTray.Properties.Settings.Default.StartAtExec;
      RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_RunRegKeyPath);
      _startupPath = (string)key.GetValue(_RunRegValName);
      key.Close();
    }
    /// <summary>
    /// Stores the schedule condition (null when there is no schedule), retention days, locale and
    /// start flag in user settings, then mirrors _startupPath into the Run key.
    /// </summary>
    private void SaveConfig()
    {
      TrashKeeperTray.Properties.Settings.Default.ScheduleCondition = (_schedule != null ? _schedule.Condition : null);
      TrashKeeperTray.Properties.Settings.Default.RetentionPeriod = _keeper.RetentionPeriod;
      TrashKeeperTray.Properties.Settings.Default.Language = _ds.Locale;
      TrashKeeperTray.Properties.Settings.Default.StartAtExec = _startAtExec;
      TrashKeeperTray.Properties.Settings.Default.Save();
      RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_RunRegKeyPath, true);
      // A non-empty path registers the application to start at logon. An empty or null one removes
      // the value, and passing false to DeleteValue means an already absent value raises no error.
      if (!string.IsNullOrEmpty(_startupPath))
      {
        key.SetValue(_RunRegValName, _startupPath, RegistryValueKind.String);
      }
      else
      {
        key.DeleteValue(_RunRegValName, false);
      }
      key.Close();
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    private void Uninitialize()
    {
      // Each object is disposed only if it exists and is then nulled, so this also works after a
      // startup that stopped part way.
      if (_keeper != null)
      {
        _keeper.Dispose();
        _keeper = null;
      }
      if (_tray != null)
      {
        _tray.Dispose();
        _tray = null;
      }
    }
    
    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize()
    {
      // The order matters. Settings come first so the timers get their intervals. The keeper
      // precedes the language because SetLanguage reads its Processing flag. Icons precede menus
      // and the schedule, which both assign tray icons. Menus precede the language, which sets
      // their texts. RefreshTrayText is last because it needs both _ds and _schedule.
      this.LoadConfig();
      this.InitializeTrashKeeper();
      this.InitializeIcons();
      this.InitializeMenus();
      this.InitializeSchedule();
      this.InitializeLanguage();
      this.RefreshTrayText();
      // Every setting value is logged once, so the configuration in effect can be read from the
      // event log.
      string message = "Initialized" + "\n\n";
      message += "<applicationSettings>" + "\n";
      message += string.Format("ScheduleTimerInterval [{0}]" + "\n", TrashKeeperTray.Properties.Settings.Default.ScheduleTimerInterval);
      message += string.Format("AnimationTimerInterval [{0}]" + "\n", TrashKeeperTray.Properties.Settings.Default.AnimationTimerInterval);
      message += string.Format("DeletionWait [{0}]" + "\n", TrashKeeperTray.Properties.Settings.Default.DeletionWait);
      message += string.Format("UseAdminService [{0}]" + "\n", TrashKeeperTray.Properties.Settings.Default.UseAdminService);
      message += "\n" + "<userSettings>" + "\n";
      message += string.Format("RetentionPeriod [{0}]" + "\n", TrashKeeperTray.Properties.Settings.Default.RetentionPeriod);
      message += string.Format("ScheduleCondition [{0}]" + "\n", TrashKeeperTray.Properties.Settings.Default.ScheduleCondition);
      message += string.Format("Language [{0}]" + "\n", TrashKeeperTray.Properties.Settings.Default.Language);
      message += string.Format("StartAtExec [{0}]" + "\n", TrashKeeperTray.Properties.Settings.Default.StartAtExec);
      Log.WriteEntry("ixvafen", message, EventLogEntryType.Information, 0);
      // With StartAtExec set, a run begins right after startup, independent of any schedule.
      if (_startAtExec)
      {
        this.StartKeeping();
      }
    }
    /// <summary>
    /// ローカライズの初期化
    /// </summary>
    private void InitializeLanguage()
    {
      // The built-in default strings load first, then every .xml file directly in the Languages
      // folder beside the entry assembly; subfolders are not searched. The saved locale is
      // selected last.
      _dsGroup = new DisplayStringGroup("2E995669-C7C8-454F-B8C3-F9489024DE0D");
      _dsGroup.LoadDisplayStringFromEmbeddedResource("mu.Apps.TrashKeeperTray.Languages.default.xml");
      foreach (string p in Directory.EnumerateFiles(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Languages"), "*.xml", SearchOption.TopDirectoryOnly))
      {
        _dsGroup.LoadDisplayStringFromFile(p);
      }
      this.SetLanguage(TrashKeeperTray.Properties.Settings.Default.Language);
    }
    /// <summary>
    /// ゴミ箱管理の初期化
    /// </summary>
    private void InitializeTrashKeeper()
    {
      // Handlers are attached here, before StartKeeping or the schedule timer can call Start, so
      // every event of the first run reaches them.
      _keeper = new TrashKeeper(TrashKeeperTray.Properties.Settings.Default.UseAdminService, "50054740-A9DF-4544-BBC7-6DF37E358F3A");
      _keeper.StartedEvent += new EventHandler<TrashKeeperStartedEventArgs>(_keeper_StartedEvent);
      _keeper.FinishedEvent += new EventHandler<TrashKeeperFinishedEventArgs>(_keeper_FinishedEvent);
      _keeper.PreparedEvent += new EventHandler<TrashKeeperPreparedEventArgs>(_keeper_PreparedEvent);
      _keeper.OverwriteProgressEvent += new EventHandler<TrashKeeperOverwriteProgressEventArgs>(_keeper_OverwriteProgressEvent);
      _keeper.DeletedEvent += new EventHandler<TrashKeeperDeletedEventArgs>(_keeper_DeletedEvent);
      _keeper.ValidateEvent += new EventHandler<TrashKeeperValidateEventArgs>(_keeper_ValidateEvent);
      _keeper.ErrorEvent += new EventHandler<TrashKeeperErrorEventArgs>(_keeper_ErrorEvent);
      _keeper.RetentionPeriod = TrashKeeperTray.Properties.Settings.Default.RetentionPeriod;
    }
    /// <summary>
    /// Keeper errors are only logged as warnings; this handler changes no state or UI.
    /// </summary>
    private void _keeper_ErrorEvent(object sender, TrashKeeperErrorEventArgs e)
    {
      string message = string.Format("Error\n\n{0}", e.Error.ToString());
      Log.WriteEntry("ixvafen", message, EventLogEntryType.Warning, 0);
    }
    /// <summary>
    /// Adds the count of valid files to the run total, then logs the three path lists, each under
    /// its own heading.
    /// </summary>
    private void _keeper_ValidateEvent(object sender, TrashKeeperValidateEventArgs e)
    {
      _totalFiles += e.ValidRPathFiles;
      string message = "Validated" + "\n\n";
      message += string.Format("[ValidRPath({0})]", e.ValidRPathFiles) + "\n";
      foreach (string s in e.ValidRPaths)
      {
        message += s + "\n";
      }
      message += "[ValidTPath]" + "\n";
      foreach (string s in e.ValidTPaths)
      {
        message += s + "\n";
      }
      message += "[InvalidIPath]" + "\n";
      foreach (string s in e.InvalidIPaths)
      {
        message += s + "\n";
      }
      Log.WriteEntry("ixvafen", message, EventLogEntryType.Information, 0);
    }
    private void _keeper_DeletedEvent(object sender, TrashKeeperDeletedEventArgs e)
    {
      string message = string.Format("Deleted\n\n{0}\nName: {1}\nPath: {2}", _currentNum++, e.Name, e.Path);
      Log.WriteEntry("ixvafen", message, EventLogEntryType.Information, 0);
      // Event handlers run synchronously, so this sleep holds the thread that raised the event for
      // DeletionWait milliseconds after each deletion is logged.
      System.Threading.Thread.Sleep(TrashKeeperTray.Properties.Settings.Default.DeletionWait);
    }
    private void _keeper_OverwriteProgressEvent(object sender, TrashKeeperOverwriteProgressEventArgs e)
    {
    }
    /// <summary>
    /// Adds this event's file count to the total and restarts deletion numbering. The log shows
    /// this event's count and, in parentheses, the running total.
    /// </summary>
    private void _keeper_PreparedEvent(object sender, TrashKeeperPreparedEventArgs e)
    {
      _totalFiles += e.TotalFiles;
      _currentNum = 0;
      string message = string.Format("Prepared\n\nRetention Period: {0}\nTotal Files: {1}({2})", e.RetentionPeriod, e.TotalFiles, _totalFiles);
      Log.WriteEntry("ixvafen", message, EventLogEntryType.Information, 0);
    }
    private void _keeper_FinishedEvent(object sender, TrashKeeperFinishedEventArgs e)
    {
      // The menu text change is queued to the application's dispatcher thread; the timer, icon and
      // tray text below are set directly in this handler.
      Dispatcher.BeginInvoke(new System.Action(() =>
        {
          _menuItemStart.Text = _ds.Items["menu_Start"];
        }));
      _animationTimer.Enabled = false;
      // After the animation stops, the tray goes back to the static icon that matches whether a
      // schedule is set.
      _tray.Icon = ((_schedule == null) ? _appIcon : _appScheIcon);
      this.RefreshTrayText();
      // Calls the shell delete operation with the allow-undo flag. Its source list holds only the
      // double-null terminator and so names no file.
      Shell32.SHFILEOPSTRUCT op = new Shell32.SHFILEOPSTRUCT();
      op.hwnd = IntPtr.Zero;
      op.wFunc = Shell32.FOFunc.FO_DELETE;
      op.pFrom = "\0\0";
      op.pTo = null;
      op.fFlags = Shell32.FOFlags.FOF_ALLOWUNDO;
      op.fAnyOperationsAborted = false;
      op.hNameMappings = IntPtr.Zero;
      Shell32.SHFileOperation(ref op);
      Log.WriteEntry("ixvafen", "Finished", EventLogEntryType.Information, 0);
    }
    /// <summary>
    /// Logs each target drive's properties, or a fixed line when the list is empty. Zeroing
    /// _totalFiles at the end lets the Validate and Prepared handlers sum counts for this run only.
    /// </summary>
    private void _keeper_StartedEvent(object sender, TrashKeeperStartedEventArgs e)
    {
      string message = string.Empty;
      foreach (System.IO.DriveInfo di in e.TargetDrives)
      {
        message += string.Format("Name: {0}\n", di.Name);
        message += string.Format("Volume Label: {0}\n", di.VolumeLabel);
        message += string.Format("Root Directory: {0}\n", di.RootDirectory);
        message += string.Format("Drive Format: {0}\n", di.DriveFormat);
        message += string.Format("Drive Type: {0}\n", di.DriveType);
        message += string.Format("Is Ready: {0}\n", di.IsReady);
        message += string.Format("Total Size: {0}\n", di.TotalSize);
        message += string.Format("Total Free Space: {0}\n", di.TotalFreeSpace);
        message += string.Format("Available Free Space: {0}\n\n", di.AvailableFreeSpace);
      }
      message = "Started" + "\n\n" + (!string.IsNullOrEmpty(message) ? message : "There are no target drives.");
      Log.WriteEntry("ixvafen", message, EventLogEntryType.Information, 0);
      Dispatcher.BeginInvoke(new System.Action(() =>
        {
          _menuItemStart.Text = _ds.Items["menu_Stop"];
        }));
      _animationTimer.Enabled = true;
      _totalFiles = 0;
    }
    
    /// <summary>
    /// アイコン関連の初期化
    /// </summary>
    private void InitializeIcons()
    {
      // Both static icons come from embedded PNG resources, turned into icon handles with
      // GetHicon.
      Bitmap bitmap;
      //通常表示用のアイコン
      using (System.IO.Stream st = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"mu.Apps.TrashKeeperTray.Images.App.png"))
      {
        bitmap = (Bitmap)System.Drawing.Image.FromStream(st);
      }
      _appIcon = Icon.FromHandle(bitmap.GetHicon());
      //スケジュール発動中の通常表示用のアイコン
      using (System.IO.Stream st = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"mu.Apps.TrashKeeperTray.Images.AppSche.png"))
      {
        bitmap = (Bitmap)System.Drawing.Image.FromStream(st);
      }
      _appScheIcon = Icon.FromHandle(bitmap.GetHicon());
      //アニメーション用のアイコン
      string path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"Images");
      _animationIconList = new List<Icon>();
      // Frames p01.png to p16.png are read from the Images folder beside the entry assembly. The
      // loop stops at the first missing file: with p01 to p05 present and p06 missing, five frames
      // load even if p07 exists.
      for (int i = 0; i < 16; i++)
      {
        string f = Path.Combine(path, string.Format(@"p{0:D2}.png", i + 1));
        if (!File.Exists(f))
        {
          break;
        }
        bitmap = (Bitmap)System.Drawing.Bitmap.FromFile(f);
        _animationIconList.Add(Icon.FromHandle(bitmap.GetHicon()));
      }
      // The animation timer is created stopped. The Started handler enables it and the Finished
      // handler disables it.
      _animationTimer = new System.Timers.Timer(_animationTimerInterval);
      _animationTimer.AutoReset = true;
      _animationTimer.Enabled = false;
      _animationTimer.Elapsed += new ElapsedEventHandler(_animationTimer_Elapsed);
    }
    private void _animationTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      // Locking the timer object keeps overlapping ticks from advancing the index and setting the
      // icon at the same moment.
      lock(_animationTimer)
      {
        _tray.Icon = _animationIconList[_animationIndex++ % _animationIconList.Count];
      }
    }

    /// <summary>
    /// タスクトレイメニューの初期化
    /// </summary>
    private void InitializeMenus()
    {
      //Create NotifyIcon Object
      _tray = new NotifyIcon();
      // This text shows only until RefreshTrayText replaces it with the next-run line at the end
      // of Initialize.
      _tray.Text = "Trash Keeper";
      _tray.Icon = _appIcon;
      //Create ContextMenuStrip Object
      ContextMenuStrip ctxms = new ContextMenuStrip();
      //Create ToolStripMenuItem Object
      ToolStripMenuItem tsmiAbout = new ToolStripMenuItem();
      // Items get no text here; SetLanguage fills them from the current display strings once the
      // language is loaded.
      tsmiAbout.Click += new EventHandler(MenuItemAbout_Click);
      ToolStripMenuItem tsmiHelp = new ToolStripMenuItem();
      tsmiHelp.Click += new EventHandler(MenuItemHelp_Click);
      ToolStripMenuItem tsmiPref = new ToolStripMenuItem();
      tsmiPref.Click += new EventHandler(MenuItemPref_Click);
      Font f = tsmiPref.Font;
      // Preferences is set in bold because a double-click on the tray icon opens the same window.
      tsmiPref.Font = new Font(f, f.Style | System.Drawing.FontStyle.Bold);
      ToolStripMenuItem tsmiStart = new ToolStripMenuItem();
      tsmiStart.Click += new EventHandler(MenuItemStart_Click);
      ToolStripMenuItem tsmiExit = new ToolStripMenuItem();
      tsmiExit.Click += new EventHandler(MenuItemExit_Click);
      //Add Menu Items to the ContextMenuStrip collection
      ctxms.Items.Add(tsmiAbout);
      ctxms.Items.Add(tsmiHelp);
      ctxms.Items.Add("-");
      ctxms.Items.Add(tsmiPref);
      ctxms.Items.Add("-");
      ctxms.Items.Add(tsmiStart);
      ctxms.Items.Add("-");
      ctxms.Items.Add(tsmiExit);
      _menuItemStart = tsmiStart;
      _menuItemAbout = tsmiAbout;
      _menuItemHelp = tsmiHelp;
      _menuItemPref = tsmiPref;
      _menuItemExit = tsmiExit;
      _tray.DoubleClick += new EventHandler(_tray_DoubleClick);
      _tray.ContextMenuStrip = ctxms;
      _tray.Visible = true;
    }
    private void MenuItemExit_Click(object sender, EventArgs e)
    {
      this.Shutdown();
    }
    private void MenuItemPref_Click(object sender, EventArgs e)
    {
      // A preference window that is already open is brought to the front instead of opening a
      // second one.
      PreferenceView wnd = System.Windows.Application.Current.Windows.OfType<PreferenceView>().FirstOrDefault();
      if (wnd == null)
      {
        PreferenceViewModel vm = new PreferenceViewModel(_dsGroup);
        vm.ScheduleCondition = (_schedule != null ? _schedule.Condition : null);
        vm.RetentionPeriod = _keeper.RetentionPeriod;
        vm.Locale = _ds.Locale;
        // Startup shows as on whenever a Run path is stored.
        vm.Startup = !string.IsNullOrEmpty(_startupPath);
        vm.StartAtExec = _startAtExec;
        wnd = new PreferenceView() { DataContext = vm };
        // ShowDialog blocks until the window closes. Changes are applied and saved only when OK
        // set DialogResult to true; any other close discards them.
        wnd.ShowDialog();
        if (wnd.DialogResult == true)
        {
          // The schedule is set before RefreshTrayText so the tray shows the new next time.
          // SaveConfig comes last so it stores the values just applied.
          this.SetSchedule(vm.ScheduleCondition);
          this.SetRetentionPeriod(vm.RetentionPeriod);
          this.SetLanguage(vm.Locale);
          // Turning startup on stores the path this process was launched with, the first
          // command-line argument. Turning it off stores null, which SaveConfig turns into
          // removing the Run value.
          _startupPath = vm.Startup ? Environment.GetCommandLineArgs()[0] : null;
          _startAtExec = vm.StartAtExec;
          this.RefreshTrayText();
          this.SaveConfig();
        }
      }
      else
      {
        wnd.Activate();
      }
    }
    private void MenuItemStart_Click(object sender, EventArgs e)
    {
      this.StartKeeping();
    }
    /// <summary>
    /// Works as a toggle: it starts a run when idle and aborts the current run otherwise, which is
    /// why one menu item reads Start or Stop.
    /// </summary>
    private void StartKeeping()
    {
      if (!_keeper.Processing)
      {
        _keeper.Start();
      }
      else
      {
        _keeper.Abort();
      }
    }
    private void MenuItemAbout_Click(object sender, EventArgs e)
    {
      // A modeless about window is reused if one is already open; it closes itself when
      // deactivated.
      AboutView wnd = System.Windows.Application.Current.Windows.OfType<AboutView>().FirstOrDefault();
      if (wnd == null)
      {
        wnd = new AboutView();
        wnd.Show();
      }
      else
      {
        wnd.Activate();
      }
    }
    private void MenuItemHelp_Click(object sender, EventArgs e)
    {
      System.Diagnostics.Process.Start("http://www.lanvotro.example/software/trashkeeper/index.html");
    }
    private void _tray_DoubleClick(object sender, EventArgs e)
    {
      this.MenuItemPref_Click(sender, e);
    }

    /// <summary>
    /// スケジュール初期化
    /// </summary>
    private void InitializeSchedule()
    {
      // The timer is created enabled, then SetSchedule disables it when no condition is stored.
      _scheduleTimer = new System.Timers.Timer(_scheduleTimerInterval);
      _scheduleTimer.AutoReset = true;
      _scheduleTimer.Enabled = true;
      _scheduleTimer.Elapsed += new ElapsedEventHandler(_scheduleTimer_Elapsed);
      this.SetSchedule(TrashKeeperTray.Properties.Settings.Default.ScheduleCondition);
    }
    private void _scheduleTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      // This lock is shared with SetSchedule, so a schedule change cannot interleave with a check.
      lock (_scheduleTimer)
      {
        // Fires once the stored time has passed. Reading Next right away gives the following
        // occurrence from now: a daily 3:00 schedule checked at 3:00:10 moves to 3:00 tomorrow.
        // Checks come once per interval, so a run can start up to one interval late. Without a
        // schedule, MaxValue keeps this test false.
        if (_nextDateTime < DateTime.Now)
        {
          _nextDateTime = _schedule.Next;
          _keeper.Start();
        }
      }
    }
    /// <summary>
    /// An empty or null condition clears the schedule; any other condition is parsed and its next
    /// time stored. The timer state, next time and tray icon change together under the timer lock.
    /// </summary>
    private void SetSchedule(string condition)
    {
      lock (_scheduleTimer)
      {
        if (!string.IsNullOrEmpty(condition))
        {
          _schedule = Schedule.CreateSchedule(condition);
          _nextDateTime = _schedule.Next;
          _scheduleTimer.Enabled = true;
          _tray.Icon = _appScheIcon;
        }
        else
        {
          _scheduleTimer.Enabled = false;
          _nextDateTime = DateTime.MaxValue;
          _schedule = null;
          _tray.Icon = _appIcon;
        }
      }
    }

    /// <summary>
    /// 残留期間（日数）
    /// </summary>
    /// <param name="days"></param>
    private void SetRetentionPeriod(int days) { _keeper.RetentionPeriod = days; }

    /// <summary>
    /// 言語設定
    /// </summary>
    /// <param name="locale"></param>
    private void SetLanguage(string locale)
    {
      // _ds is replaced first because the menu texts and later RefreshTrayText read from it. The
      // Start item reads Stop while a run is in progress.
      _ds = _dsGroup.GetDisplayString(locale);
      _menuItemStart.Text = _ds.Items[_keeper.Processing ? "menu_Stop" : "menu_Start"];
      _menuItemAbout.Text = _ds.Items["menu_About"];
      _menuItemHelp.Text = _ds.Items["menu_Help"];
      _menuItemPref.Text = _ds.Items["menu_Preferences"];
      _menuItemExit.Text = _ds.Items["menu_Exit"];
    }

    /// <summary>
    /// トレイ表示文字列
    /// </summary>
    private void RefreshTrayText()
    {
      // The next run is shown in the current culture's short date and time formats. Without a
      // schedule, the localized not-scheduled text is shown instead.
      if (_schedule != null)
      {
        _tray.Text = string.Format("Trash Keeper\n{0} : {1} {2}", _ds.Items["Next"], _nextDateTime.ToString("d"), _nextDateTime.ToString("t"));
      }
      else
      {
        _tray.Text = string.Format("Trash Keeper\n{0} : {1}", _ds.Items["Next"], _ds.Items["NextNotScheduled"]);
      }
    }
  }
}
