/*
 * Holds the state of a WPF preferences dialog: localized labels read from the active
 * display-string table, option flags, the three schedule modes and selection indices into
 * generated hour, minute, day and weekday lists. Every setter raises PropertyChanged only when the
 * value actually changes. ScheduleCondition turns those indices into a semicolon-separated text
 * form and parses it back, so the lists' order and formatting must match that text. Locale maps a
 * locale to an index in the group's table list and swaps the active table.
 */
using pelretix.Libs.Language;
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace pelretix.Apps.TrashKeeperTray
{
    class PreferenceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Group of display-string tables, one per language; it supplies LanguageNameItems and the
        /// locale lookup.
        /// </summary>
        private DisplayStringGroup _dsGroup;
        /// <summary>
        /// Active table read by every label property and by DayOfWeekItems; only the Locale setter
        /// replaces it.
        /// </summary>
        private DisplayString _ds;
        bool _startup;
        bool _startAtExec;
        int _retentionPeriod;
        bool _scheduleEnabled;
        bool _isOff;
        bool _isDaily;
        bool _isWeekly;
        bool _isMonthly;
        /// <summary>
        /// These indices point into HourItems, MinutesItems, DayItems, DayOfWeekItems and the
        /// group's table list respectively.
        /// </summary>
        int _hourSelectedIndex;
        int _minutesSelectedIndex;
        int _daySelectedIndex;
        int _dayOfWeekSelectedIndex;
        int _localeSelectedIndex;


        /// <summary>
        /// Starts with the table returned for "default"; assigning Locale replaces it.
        /// </summary>
        public PreferenceViewModel(DisplayStringGroup dsGroup)
        {
            _dsGroup = dsGroup;
            _ds = dsGroup.GetDisplayString("default");
        }

        #region プロパティ
        /// <summary>
        /// Each label property looks its key up in the active table on every get, so a read after
        /// Locale changes returns the new table's text.
        /// </summary>
        public string dsTitle
        {
            get { return _ds.Items["pref_Title"]; }
        }
        public string dsSchedule
        {
            get { return _ds.Items["pref_Schedule"]; }
        }
        public string dsOff
        {
            get { return _ds.Items["pref_Off"]; }
        }
        public string dsDaily
        {
            get { return _ds.Items["pref_Daily"]; }
        }
        public string dsWeekly
        {
            get { return _ds.Items["pref_Weekly"]; }
        }
        public string dsMonthly
        {
            get { return _ds.Items["pref_Monthly"]; }
        }
        public string dsRetentionPeriod
        {
            get { return _ds.Items["pref_RetentionPeriod"]; }
        }
        public string dsDays
        {
            get { return _ds.Items["pref_Days"]; }
        }
        public string dsLanguage
        {
            get { return _ds.Items["pref_Language"]; }
        }
        public string dsStartup
        {
            get { return _ds.Items["pref_Startup"]; }
        }
        public string dsStartupAfterLogin
        {
            get { return _ds.Items["pref_StartupAfterLogin"]; }
        }
        public string dsStartAtExec
        {
            get { return _ds.Items["pref_StartAtExec"]; }
        }
        public string dsOK
        {
            get { return _ds.Items["OK"]; }
        }
        public string dsCancel
        {
            get { return _ds.Items["Cancel"]; }
        }

        /// <summary>
        /// スタートアップ登録状態取得 / 設定
        /// </summary>
        public bool Startup
        {
            get { return _startup; }
            set
            {
                // The equality guard keeps rebinding an unchanged value from raising the event
                // again.
                if (_startup != value) { _startup = value; this.OnPropertyChanged("Startup"); }
            }
        }
        /// <summary>
        /// サービス監視開始時に削除実行フラグ
        /// </summary>
        public bool StartAtExec
        {
            get { return _startAtExec; }
            set
            {
                if (_startAtExec != value) { _startAtExec = value; this.OnPropertyChanged("StartAtExec"); }
            }
        }
        /// <summary>
        /// 保存期間（日数）
        /// </summary>
        public int RetentionPeriod
        {
            get { return _retentionPeriod; }
            set
            {
                if (_retentionPeriod != value) { _retentionPeriod = value; this.OnPropertyChanged("RetentionPeriod"); }
            }
        }
        public bool ScheduleEnabled
        {
            get { return _scheduleEnabled; }
            set
            {
                if (_scheduleEnabled != value) { _scheduleEnabled = value; this.OnPropertyChanged("ScheduleEnabled"); }
            }
        }
        public bool IsOff
        {
            get { return _isOff; }
            set
            {
                if (_isOff != value) { _isOff = value; this.OnPropertyChanged("IsOff"); }
            }
        }
        public bool IsDaily
        {
            get { return _isDaily; }
            set
            {
                if (_isDaily != value)
                {
                    _isDaily = value;
                    this.OnPropertyChanged("IsDaily");
                    // DailyVisibility is derived from _isDaily and has no setter, so it has to be
                    // announced here or the bound element would never update.
                    this.OnPropertyChanged("DailyVisibility");
                }
            }
        }
        public bool IsWeekly
        {
            get { return _isWeekly; }
            set
            {
                if (_isWeekly != value)
                {
                    _isWeekly = value;
                    this.OnPropertyChanged("IsWeekly");
                    this.OnPropertyChanged("WeeklyVisibility");
                }
            }
        }
        public bool IsMonthly
        {
            get { return _isMonthly; }
            set
            {
                if (_isMonthly != value)
                {
                    _isMonthly = value;
                    this.OnPropertyChanged("IsMonthly");
                    this.OnPropertyChanged("MonthlyVisibility");
                }
            }
        }
        public Visibility DailyVisibility
        {
            // Collapsed rather than Hidden, so the hidden picker takes no layout space.
            get { return _isDaily ? Visibility.Visible : Visibility.Collapsed; }
        }
        public Visibility WeeklyVisibility
        {
            get { return _isWeekly ? Visibility.Visible : Visibility.Collapsed; }
        }
        public Visibility MonthlyVisibility
        {
            get { return _isMonthly ? Visibility.Visible : Visibility.Collapsed; }
        }
        /// <summary>
        /// 時一覧（0 - 23）
        /// </summary>
        public ObservableCollection<string> HourItems
        {
            get
            {
                // Built anew on every get; the entries are "00" to "23", so an index equals its
                // hour, e.g. index 7 is "07".
                ObservableCollection<string> list = new ObservableCollection<string>();
                for (int i = 0; i < 24; i++)
                {
                    list.Add(string.Format("{0:D2}", i)); 
                }
                return list;
            }
        }
        /// <summary>
        /// 分一覧
        /// </summary>
        public ObservableCollection<string> MinutesItems
        {
            get
            {
                // Only two entries: index 0 is "00" and index 1 is "30".
                return new ObservableCollection<string>() { "00", "30" };
            }
        }
        /// <summary>
        /// 日付一覧（1 - 31）
        /// </summary>
        public ObservableCollection<string> DayItems
        {
            get
            {
                ObservableCollection<string> list = new ObservableCollection<string>();
                // Entries are unpadded, "1" to "31", so an index is the day minus one.
                for (int i = 1; i <= 31; i++) { list.Add(Convert.ToString(i)); }
                return list;
            }
        }
        /// <summary>
        /// 曜日一覧(string)
        /// </summary>
        public ObservableCollection<string> DayOfWeekItems
        {
            get
            {
                // English.xml「pref_Sunday」⇒ 曜日は英語名称が元ですので、変更しないでください。
                return new ObservableCollection<string>(Enum.GetNames(typeof(DayOfWeek)).Select(val =>
                    {
                        // Enum.GetNames yields Sunday to Saturday in enum order, so an index
                        // equals (int)DayOfWeek, which ScheduleCondition relies on; keys look like
                        // "pref_Sunday".
                        return _ds.Items[string.Format("pref_{0}", val)];
                    }));
            }
        }
        public int HourSelectedIndex
        {
            get { return _hourSelectedIndex; }
            set
            {
                if (_hourSelectedIndex != value) { _hourSelectedIndex = value; this.OnPropertyChanged("HourSelectedIndex"); }
            }
        }
        public int MinutesSelectedIndex
        {
            get { return _minutesSelectedIndex; }
            set
            {
                if (_minutesSelectedIndex != value) {_minutesSelectedIndex = value;this.OnPropertyChanged("MinutesSelectedIndex"); }
            }
        }
        public int DaySelectedIndex
        {
            get { return _daySelectedIndex; }
            set{
                if (_daySelectedIndex != value){ _daySelectedIndex = value;this.OnPropertyChanged("DaySelectedIndex"); }
            }
        }
        public int DayOfWeekSelectedIndex
        {
            get { return _dayOfWeekSelectedIndex; }
            set
            {
                if (_dayOfWeekSelectedIndex != value) { _dayOfWeekSelectedIndex = value; this.OnPropertyChanged("DayOfWeekSelectedIndex"); }
            }
        }
        public ObservableCollection<string> LanguageNameItems
        {
            // Built from the same list, in the same order, as Locale's lookup, so
            // LocaleSelectedIndex addresses both.
            get { return new ObservableCollection<string>(_dsGroup.DisplayStringList.Select(item => item.Name)); }
        }
        public int LocaleSelectedIndex
        {
            get { return _localeSelectedIndex; }
            set
            {
                if (_localeSelectedIndex != value) 
                { _localeSelectedIndex = value; this.OnPropertyChanged("LocaleSelectedIndex"); }
            }
        }
        public string Locale
        {
            get 
            {
                var locales = _dsGroup.DisplayStringList.Select(item => item.Locale).ToArray();
                // Throws if LocaleSelectedIndex is out of range.
                return locales[_localeSelectedIndex];
            }
            set
            {
                var list = _dsGroup.DisplayStringList.Select(item => item.Locale).ToList();
                // An unknown locale selects the first table, the one GetDisplayString falls back to.
                LocaleSelectedIndex = Math.Max(0, list.IndexOf(value));
                // The index is set before the table is swapped, and value is passed as given
                // rather than as the matched list entry.
                _ds = _dsGroup.GetDisplayString(value);
            }
        }
        /// <summary>
        /// スケジュール条件文字列
        /// </summary>
        public string ScheduleCondition
        {
            get
            {
                string val = null;
                // All three lists are indexed even in daily or weekly mode, so every selection
                // index must be in range, and -1 throws.
                int hour = Convert.ToInt32(this.HourItems[_hourSelectedIndex]);
                int minutes = Convert.ToInt32(this.MinutesItems[_minutesSelectedIndex]);
                int day = Convert.ToInt32(this.DayItems[_daySelectedIndex]);
                // The cast works only because DayOfWeekItems follows enum order.
                DayOfWeek dow = (DayOfWeek)_dayOfWeekSelectedIndex;
                // The modes are tested in order daily, weekly, monthly and the first true one
                // wins; with none true the result is null.
                if (_isDaily) 
                {
                    // Example: hour index 7 and minutes index 1 give "daily;7;30"; the numbers are
                    // written unpadded.
                    val = string.Format("daily;{0};{1}", hour, minutes);
                }
                else if (_isWeekly)
                {
                    // The English enum name is written, e.g. "weekly;Monday;7;30", never the
                    // localized label, so the setter can find it in the enum names.
                    val = string.Format("weekly;{0};{1};{2}", dow.ToString(), hour, minutes);
                }
                else if (_isMonthly)
                {
                    val = string.Format("monthly;{0};{1};{2}", day, hour, minutes);
                }
                return val;
            }
            set
            {
                // Null or empty text selects Off.
                if (!string.IsNullOrEmpty(value))
                {
                    string[] items = value.Split(';');
                    // ToUpper makes the mode keyword case-insensitive; any other keyword selects
                    // Off.
                    switch (items[0].ToUpper())
                    {
                        case "DAILY": // 毎日
                            // The parts are parsed and re-padded to match the "D2" hour items, so
                            // "7" and "07" both find "07"; non-numeric text makes Convert.ToInt32
                            // throw, and too few parts throw when indexed.
                            this.HourSelectedIndex = this.HourItems.IndexOf(string.Format("{0:D2}", Convert.ToInt32(items[1])));
                            // A minute other than 0 or 30 is not in MinutesItems, so IndexOf gives
                            // -1.
                            this.MinutesSelectedIndex = this.MinutesItems.IndexOf(string.Format("{0:D2}", Convert.ToInt32(items[2])));
                            this.IsDaily = true;
                            break;
                        case "WEEKLY": // 毎週
                            // The day name must match an enum name exactly, including case;
                            // otherwise the index becomes -1.
                            this.DayOfWeekSelectedIndex = (Enum.GetNames(typeof(DayOfWeek)).ToList().IndexOf(items[1]));
                            this.HourSelectedIndex = this.HourItems.IndexOf(string.Format("{0:D2}", Convert.ToInt32(items[2])));
                            this.MinutesSelectedIndex = this.MinutesItems.IndexOf(string.Format("{0:D2}", Convert.ToInt32(items[3])));
                            this.IsWeekly = true;
                            break;
                        case "MONTHLY": // 毎月
                            // The day is compared as raw text against the unpadded items, which
                            // matches what the getter writes, e.g. "monthly;5;7;0" selects index
                            // 4.
                            this.DaySelectedIndex = this.DayItems.IndexOf(items[1]);
                            this.HourSelectedIndex = this.HourItems.IndexOf(string.Format("{0:D2}", Convert.ToInt32(items[2])));
                            this.MinutesSelectedIndex = this.MinutesItems.IndexOf(string.Format("{0:D2}", Convert.ToInt32(items[3])));
                            this.IsMonthly = true;
                            break;
                        default:
                            this.IsOff = true;
                            break;
                    }
                }
                else
                {
                    this.IsOff = true;
                }
            }
        }
        #endregion

        #region プロパティ変更通知イベント
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Overload taking prebuilt event args, which a subclass can override.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The event field is null while nothing is subscribed, hence the check.
            if (this.PropertyChanged != null) { PropertyChanged(this, e); }
        }
        protected void OnPropertyChanged(string name)
        {
            // Every property setter in this class raises the event through this overload by name.
            if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs(name)); }
        }
        #endregion
    }
}
