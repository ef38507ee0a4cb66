/*
 * Exercises the alarm clock from the outside: each test builds and shows a real mainForm, clicks
 * its controls or answers its modal dialogs, then checks label texts, timers and the log of MCI
 * commands at the path in WINMM_LOG. Each test instance gets its own temporary folder for wav
 * files and that log, and begins with saved settings reset to their defaults. Private controls and
 * timers are reached by reflection through Field. Waiting is done by pumping the message loop, so
 * timers and MCI notifications are handled on the test thread. Some tests shorten timer intervals
 * so that snooze and volume steps come quickly.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using riseandshine;
using Xunit;
using SavedSettings = riseandshine.Properties.Settings;

// the jobs of the alarm clock, through mainForm as Program builds it; the winmm stand-in logs each MCI command
public class AlarmClockTests : IDisposable {
    /// <summary>
    /// A GUID-named folder per test instance, so wav files and logs of different tests never meet;
    /// Dispose deletes it with everything in it.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "riseandshine-" + Guid.NewGuid().ToString("N"));
    readonly string log;
    mainForm form;

    /// <summary>
    /// Runs once before any test instance exists, so the settings folder is set before
    /// SavedSettings is touched; the process id keeps separate runs apart.
    /// </summary>
    static AlarmClockTests() {
        // saved settings go to a folder of the tests' own
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "riseandshine-settings-" + Process.GetCurrentProcess().Id));
    }

    public AlarmClockTests() {
        Directory.CreateDirectory(dir);
        log = Path.Combine(dir, "winmm.log");
        // Points the MCI command log at this test's folder; Log reads the same path.
        Environment.SetEnvironmentVariable("WINMM_LOG", log);
        // Reset puts every saved setting back to its default, such as wakeupTime to year 1 and
        // appVolumeBar to -1, so each test starts like a first run.
        SavedSettings.Default.Reset();
    }

    public void Dispose() {
        if (form != null) {
            form.Dispose();
        }
        Directory.Delete(dir, true);
    }

    // the main window with these songs saved, shown
    mainForm Start(params string[] songs) {
        // Start may run several times in one test; each call disposes the window it made before.
        if (form != null) {
            form.Dispose();
        }
        if (songs.Length > 0) {
            // Written in the comma-terminated form that mainForm saves on exit: songs a and b give
            // "a,b,". With no songs the reset default stays.
            SavedSettings.Default.songsLocation = string.Join(",", songs) + ",";
        }
        form = new mainForm();
        form.Show();
        // Lets queued messages run so the window's startup work is done before the caller looks at
        // it.
        Pump(100);
        return form;
    }

    // a silent wav file of that length
    string Wav(string name, double seconds) {
        string path = Path.Combine(dir, name + ".wav");
        // Mono 16-bit PCM at 8000 Hz is 2 bytes per sample, so 1 s gives 16000 data bytes and 0.3
        // s gives (int)2400.0 * 2 = 4800.
        int rate = 8000, bytes = (int)(rate * seconds) * 2;
        using (var w = new BinaryWriter(File.Create(path))) {
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts everything after this field: the 36 remaining header bytes plus
            // the data.
            w.Write(36 + bytes);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // fmt chunk: size 16, format 1 for PCM, 1 channel, the rate, byte rate rate * 2, block
            // align 2 and 16 bits per sample.
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(rate);
            w.Write(rate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(bytes);
            w.Write(new byte[bytes]);
        }
        return path;
    }

    static T Field<T>(object o, string name) {
        // Walks up the base types because GetField with these flags doesn't return private fields
        // that a base class declares.
        for (Type t = o.GetType(); t != null; t = t.BaseType) {
            FieldInfo fi = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (fi != null) {
                return (T)fi.GetValue(o);
            }
        }
        // No class in the chain has the field, so a renamed control fails the test with its name
        // instead of giving null.
        throw new MissingFieldException(name);
    }

    T Get<T>(string name) {
        return Field<T>(form, name);
    }

    void Click(string button) {
        Get<Button>(button).PerformClick();
        Pump(20);
    }

    static void Pump(int ms) {
        // A condition that is never true turns WaitFor into a timed message pump.
        WaitFor(() => false, ms);
    }

    static bool WaitFor(Func<bool> done, int ms) {
        var sw = Stopwatch.StartNew();
        // Polls about every 10 ms and runs DoEvents in between, so WinForms timers and window
        // messages are handled on this thread; gives false once ms has passed.
        while (!done()) {
            if (sw.ElapsedMilliseconds > ms) {
                return false;
            }
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return true;
    }

    // the MCI commands and notifications since the test began
    string[] Log() {
        // Every line begins with "winmm: ", which is cut off so asserts compare bare commands; a
        // missing file reads as an empty log.
        return File.Exists(log) ? File.ReadAllLines(log).Select(l => l.Substring("winmm: ".Length)).ToArray() : new string[0];
    }

    // the log's lines after the first n
    string[] LogAfter(int n) {
        // Tests take n = Log().Length before an action, then read LogAfter(n) to see only what
        // that action caused.
        return Log().Skip(n).ToArray();
    }

    // runs open; once a modal window shows, hands it to answer (no assert there: it would hang the loop)
    static void Modal(Action open, Action<Form> answer) {
        // The timer ticks inside the modal window's own message loop, which open blocks in; it is
        // stopped before answering so answer runs once.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) => {
            // Any modal form counts, whether a message box or one of the program's dialogs.
            Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Modal);
            if (f != null) {
                timer.Stop();
                answer(f);
            }
        };
        timer.Start();
        open();
        timer.Dispose();
    }

    // the text of the message box that open shows, answered with result; null if none shows
    static string MessageText(Action open, DialogResult result = DialogResult.OK) {
        string text = null;
        Modal(open, f => {
            // The message box form keeps its text in a private msgbox_text field; setting
            // DialogResult closes it with the chosen answer.
            text = Field<string>(f, "msgbox_text");
            f.DialogResult = result;
        });
        return text;
    }

    static string Lang(string key) {
        // Expected texts come from the program's neutral resources under en-US, so asserts follow
        // the resx rather than fixed words.
        return new System.Resources.ResourceManager("riseandshine.lang.lang", typeof(mainForm).Assembly).GetString(key, CultureInfo.GetCultureInfo("en-US"));
    }

    [Fact]
    public void Start_shows_lang_texts_ticks_and_restores_saved_time_songs_and_volume() {
        // nothing saved yet: placeholders and the designer's volume
        Start();
        Assert.Equal("Alarm Clock", form.Text);
        Assert.Equal("HH:MM:SS", Get<Label>("lblAlarmTimeDisplay").Text);
        Assert.Equal(500, Get<TrackBar>("volumeControl").Value);
        string shown = Get<Label>("lblCurrentTimeDisplay").Text;
        Assert.True(DateTime.TryParseExact(shown, "HH:mm:ss", null, DateTimeStyles.None, out _));
        // Up to 2.5 s for the clock label to change, which shows the current-time timer ticks.
        Assert.True(WaitFor(() => Get<Label>("lblCurrentTimeDisplay").Text != shown, 2500));

        SavedSettings.Default.wakeupTime = new DateTime(2026, 1, 2, 6, 30, 0);
        SavedSettings.Default.appVolumeBar = 300;
        string song = Wav("Morning Song", 1);
        int n = Log().Length;
        Start(song);
        // The saved 06:30 shows in the default HH:mm:ss format whatever its saved date.
        Assert.Equal("06:30:00", Get<Label>("lblAlarmTimeDisplay").Text);
        Assert.Equal(new[] { "Morning Song" }, Get<ListBox>("lbSongList").Items.Cast<string>());
        Assert.Equal(300, Get<TrackBar>("volumeControl").Value);
        // At start the first listed song is opened and then given the saved volume, in that order.
        Assert.Equal(new[] { "open \"" + song + "\" type mpegvideo alias MediaFile", "setaudio MediaFile volume to 300" }, LogAfter(n).Take(2));
    }

    [Fact]
    public void Choose_song_lists_names_and_opens_the_first() {
        Start();
        string a = Wav("first song", 1), b = Wav("second", 1);
        OpenFileDialog dialog = Get<OpenFileDialog>("chooseSongDialog");
        Modal(() => Click("btnChooseSong"), f => {
            // Both paths go in the file name box, each in quotes and separated by a space, to pick
            // two files at once.
            Field<ComboBox>(dialog, "fileNameComboBox").Text = "\"" + a + "\" \"" + b + "\"";
            Field<Button>(dialog, "openSaveButton").PerformClick();
        });
        Assert.Equal(new[] { "first song", "second" }, Get<ListBox>("lbSongList").Items.Cast<string>());
        // The previous media is closed before the first chosen song opens; the list shows names
        // without folder or extension.
        Assert.Equal(new[] { "close MediaFile", "open \"" + a + "\" type mpegvideo alias MediaFile" }, Log().Skip(Log().Length - 2));
    }

    [Fact]
    public void Test_playback_starts_and_stops_and_refuses_with_no_song() {
        Start();
        Assert.Equal(Lang("msgNoSongSelected"), MessageText(() => Click("btnTest")));
        Assert.DoesNotContain(Log(), l => l.StartsWith("play"));

        Start(Wav("tune", 5));
        Click("btnTest");
        Assert.Equal("Stop", Get<Button>("btnTest").Text);
        // Playing sets the slider's volume first (500 from the designer), then plays with notify
        // so the song's end is reported back.
        Assert.Equal(new[] { "setaudio MediaFile volume to 500", "play MediaFile notify" }, Log().Skip(Log().Length - 2));
        int n = Log().Length;
        Click("btnTest");
        Assert.Equal("Start", Get<Button>("btnTest").Text);
        // Stopping rewinds to the start and applies the volume again.
        Assert.Equal(new[] { "stop MediaFile", "seek MediaFile to start", "setaudio MediaFile volume to 500" }, LogAfter(n));
    }

    [Fact]
    public void Volume_slider_sets_the_device_volume() {
        Start(Wav("tune", 1));
        TrackBar bar = Get<TrackBar>("volumeControl");
        bar.Value = 750;
        // OnScroll is invoked by hand because setting Value alone raises no Scroll; the handler
        // passes 750 on unchanged.
        typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { EventArgs.Empty });
        Assert.Equal("setaudio MediaFile volume to 750", Log().Last());
    }

    [Fact]
    public void Alarm_refuses_without_song_or_time_rings_rearms_for_a_day_and_disarms_wholly() {
        Start();
        Assert.Equal(Lang("msgNoSongSelected"), MessageText(() => Click("btnEnableAlarm")));
        Assert.Equal("Alarm Disabled", Get<Label>("lblAlarmEnabled").Text);

        // a song but no wake-up time ever set
        string song = Wav("tune", 5);
        Start(song);
        Assert.Equal(Lang("msgFutureTime"), MessageText(() => Click("btnEnableAlarm")));
        Assert.Equal("Alarm Disabled", Get<Label>("lblAlarmEnabled").Text);

        // 1.5 s ahead: enabling arms the alarm, and the wait below allows 4 s for it to ring.
        SavedSettings.Default.wakeupTime = DateTime.Now.AddSeconds(1.5);
        Start(song);
        Click("btnEnableAlarm");
        Assert.Equal("Alarm Enabled", Get<Label>("lblAlarmEnabled").Text);
        // Test playback is locked while the alarm is armed.
        Assert.False(Get<Button>("btnTest").Enabled);
        Assert.True(WaitFor(() => Log().Contains("play MediaFile notify"), 4000));
        var wakeupTimer = Get<System.Windows.Forms.Timer>("wakeupTimer");
        // After ringing, the wake-up timer is armed again for 24 h: 24 * 60 * 60 * 1000 = 86400000
        // ms.
        Assert.Equal(86400000, wakeupTimer.Interval);
        Assert.True(wakeupTimer.Enabled);

        // disabled while snoozing: neither rings again
        Click("btnSnooze");
        Click("btnEnableAlarm");
        Assert.Equal("Alarm Disabled", Get<Label>("lblAlarmEnabled").Text);
        Assert.False(wakeupTimer.Enabled);
        Assert.False(Get<System.Windows.Forms.Timer>("snoozeTimer").Enabled);
    }

    [Fact]
    public void End_of_a_song_plays_the_next_and_a_single_song_again() {
        // 0.3 s songs end quickly, so the MM_MCINOTIFY for each end arrives within the wait.
        string a = Wav("a", 0.3), b = Wav("b", 0.3);
        Start(a, b);
        int n = Log().Length;
        Click("btnTest");
        string[] next = { "MM_MCINOTIFY successful MediaFile", "close MediaFile", "open \"" + b + "\" type mpegvideo alias MediaFile", "play MediaFile notify" };
        string[] back = { "MM_MCINOTIFY successful MediaFile", "close MediaFile", "open \"" + a + "\" type mpegvideo alias MediaFile", "play MediaFile notify" };
        Assert.True(WaitFor(() => LogAfter(n).Length >= 10, 3000));
        // Skip(2) passes the volume and play that the Test click sent; after a ends the list moves
        // to b, and after b it wraps back to a.
        Assert.Equal(next.Concat(back), LogAfter(n).Skip(2).Take(8));
        Click("btnTest");

        Start(Wav("c", 0.3));
        n = Log().Length;
        Click("btnTest");
        Assert.True(WaitFor(() => LogAfter(n).Length >= 5, 3000));
        // With one song its end only rewinds and plays again, without closing and reopening.
        Assert.Equal(new[] { "MM_MCINOTIFY successful MediaFile", "seek MediaFile to start", "play MediaFile notify" }, LogAfter(n).Skip(2).Take(3));
        Click("btnTest");
    }

    [Fact]
    public void Snooze_waits_the_minutes_set_in_settings_then_resumes_and_moves_on() {
        SavedSettings.Default.wakeupTime = DateTime.Now.AddSeconds(1);
        Start(Wav("tune", 1));
        Modal(() => Click("btnSettings"), f => {
            // The 2 minutes chosen here become the snooze timer's interval, 2 * 60 * 1000 = 120000
            // ms.
            Field<NumericUpDown>(f, "snoozeTimeUpDown").Value = 2;
            Field<Button>(f, "btnOK").PerformClick();
        });
        Click("btnEnableAlarm");
        Assert.True(WaitFor(() => Log().Contains("play MediaFile notify"), 3000));
        int n = Log().Length;
        Click("btnSnooze");
        Assert.Equal(new[] { "pause MediaFile" }, LogAfter(n));
        var snoozeTimer = Get<System.Windows.Forms.Timer>("snoozeTimer");
        Assert.Equal(2 * 60 * 1000, snoozeTimer.Interval);
        Assert.True(snoozeTimer.Enabled);

        // let the two minutes pass at once
        snoozeTimer.Interval = 50;
        Assert.True(WaitFor(() => LogAfter(n).Length >= 5, 3000));
        // Skip(1) passes the pause; the resume carries notify, so when the 1 s song then ends it
        // rewinds and plays again.
        Assert.Equal(new[] { "resume MediaFile notify", "MM_MCINOTIFY successful MediaFile", "seek MediaFile to start", "play MediaFile notify" }, LogAfter(n).Skip(1).Take(4));
        // Turns the alarm back off before the test ends.
        Click("btnEnableAlarm");
    }

    [Fact]
    public void Stop_alarm_stops_and_rewinds_and_refuses_with_no_song() {
        Start();
        Assert.Equal(Lang("msgNoSongSelected"), MessageText(() => Click("btnStopAlarm")));

        Start(Wav("tune", 5));
        Click("btnTest");
        int n = Log().Length;
        Click("btnStopAlarm");
        // Stopping halts and rewinds, and the Test button goes back to Start.
        Assert.Equal(new[] { "stop MediaFile", "seek MediaFile to start" }, LogAfter(n));
        Assert.False(form.isPlaying());
        Assert.Equal("Start", Get<Button>("btnTest").Text);

        // stopped while snoozing: the snooze doesn't resume it
        SavedSettings.Default.wakeupTime = DateTime.Now.AddSeconds(1);
        Start(Wav("tune", 5));
        n = Log().Length;
        Click("btnEnableAlarm");
        Assert.True(WaitFor(() => LogAfter(n).Contains("play MediaFile notify"), 3000));
        Click("btnSnooze");
        Click("btnStopAlarm");
        Assert.False(Get<System.Windows.Forms.Timer>("snoozeTimer").Enabled);
        Click("btnEnableAlarm");
    }

    [Fact]
    public void Minimize_to_tray_and_restore_by_double_click_or_menu() {
        Start();
        NotifyIcon icon = Get<NotifyIcon>("taskBarIcon");
        Click("btnMinToTray");
        Assert.False(form.Visible);
        Assert.True(icon.Visible);

        // OnMouseDoubleClick is invoked by reflection to act as a double click on the tray icon.
        typeof(NotifyIcon).GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(icon, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) });
        Assert.True(form.Visible);
        Assert.False(icon.Visible);

        Click("btnMinToTray");
        // The tray menu's show item brings the window back the same way.
        Get<ToolStripMenuItem>("mnuShowApp").PerformClick();
        Assert.True(form.Visible);
        Assert.False(icon.Visible);
    }

    [Fact]
    public void Exit_asks_then_saves_stops_and_the_next_start_restores() {
        string song = Wav("tune", 5);
        Start(song);
        // Answering No keeps the window open.
        Assert.Equal(Lang("msgExit"), MessageText(() => form.Close(), DialogResult.No));
        Assert.True(form.Visible);

        DateTime wakeup = DateTime.Today.AddHours(7);
        form.setWakeupTime(wakeup);
        Get<TrackBar>("volumeControl").Value = 650;
        Click("btnTest");
        // Yes leaves stop as the last command sent before the window is disposed.
        MessageText(() => form.Close(), DialogResult.Yes);
        Assert.True(form.IsDisposed);
        Assert.Equal("stop MediaFile", Log().Last());

        // read back from the saved file
        SavedSettings.Default.Reload();
        // One song is saved as its path followed by a comma.
        Assert.Equal(song + ",", SavedSettings.Default.songsLocation);
        Start();
        Assert.Equal(wakeup, form.getWakeupTime());
        Assert.Equal("07:00:00", Get<Label>("lblAlarmTimeDisplay").Text);
        Assert.Equal(650, Get<TrackBar>("volumeControl").Value);
        Assert.Equal(new[] { "tune" }, Get<ListBox>("lbSongList").Items.Cast<string>());
    }

    [Fact]
    public void Set_wakeup_time_shows_it_rearms_the_alarm_and_it_rings() {
        DateTime saved = DateTime.Today.AddHours(5).AddMinutes(45);
        SavedSettings.Default.wakeupTime = saved;
        Start(Wav("tune", 5));
        Click("btnEnableAlarm");
        // chosen is 2 s ahead; only its time of day reaches mainForm.
        DateTime preset = default(DateTime), chosen = DateTime.Now.AddSeconds(2);
        Modal(() => Click("btnSetWakeupTime"), f => {
            DateTimePicker picker = Field<DateTimePicker>(f, "dtpWakeupTime");
            preset = picker.Value;
            picker.Value = chosen;
            Field<Button>(f, "btnOK").PerformClick();
        });
        // The dialog opens preset to the saved time of day.
        Assert.Equal(saved.TimeOfDay, preset.TimeOfDay);
        Assert.Equal(chosen.ToString("HH:mm:ss"), Get<Label>("lblAlarmTimeDisplay").Text);
        // Setting a new time while armed arms the alarm for that time, so it rings within the 5 s
        // wait.
        Assert.True(WaitFor(() => Log().Contains("play MediaFile notify"), 5000));
        Click("btnEnableAlarm");
    }

    [Fact]
    public void Settings_12_hour_clock_shows_both_times_is_saved_and_cancel_changes_nothing() {
        DateTime wakeup = new DateTime(2026, 1, 2, 18, 30, 0);
        SavedSettings.Default.wakeupTime = wakeup;
        Start();
        Modal(() => Click("btnSettings"), f => {
            Field<RadioButton>(f, "rb12Hour").Checked = true;
            Field<Button>(f, "btnOK").PerformClick();
        });
        // 18:30 under hh:mm:ss tt, e.g. 06:30:00 PM.
        Assert.Equal(wakeup.ToString("hh:mm:ss tt"), Get<Label>("lblAlarmTimeDisplay").Text);
        Assert.True(DateTime.TryParseExact(Get<Label>("lblCurrentTimeDisplay").Text, "hh:mm:ss tt", null, DateTimeStyles.None, out _));

        bool shown12 = false;
        Modal(() => Click("btnSettings"), f => {
            shown12 = Field<RadioButton>(f, "rb12Hour").Checked;
            Field<RadioButton>(f, "rb24Hour").Checked = true;
            // Cancel throws away the 24-hour choice made in the dialog.
            Field<Button>(f, "btnCancel").PerformClick();
        });
        Assert.True(shown12);
        Assert.Equal(wakeup.ToString("hh:mm:ss tt"), Get<Label>("lblAlarmTimeDisplay").Text);

        MessageText(() => form.Close(), DialogResult.Yes);
        SavedSettings.Default.Reload();
        // Both the format string and the clock mode reach the settings file on exit.
        Assert.Equal("hh:mm:ss tt", SavedSettings.Default.timeMode);
        Assert.Equal("12", SavedSettings.Default.currclockmode);
    }

    [Fact]
    public void Settings_language_deutsch_turns_the_texts_german_at_once() {
        Start();
        // the culture folder that the program finds beside its exe (here StartupPath is the test host's)
        form.locales.Add(CultureInfo.GetCultureInfo("de-DE"));
        string[] offered = null;
        Modal(() => Click("btnSettings"), f => {
            ComboBox box = Field<ComboBox>(f, "cbLanguage");
            offered = box.Items.Cast<CultureInfo>().Select(c => c.Name).ToArray();
            // Index 1 is de-DE, since en-US is always listed first.
            box.SelectedIndex = 1;
            Field<Button>(f, "btnOK").PerformClick();
        });
        Assert.Equal(new[] { "en-US", "de-DE" }, offered);
        // The texts change at once because OK calls InitializeText.
        Assert.Equal("Wecker", form.Text);
        Assert.Equal("Einstellungen", Get<Button>("btnSettings").Text);
        Assert.Equal("Alarm ausgeschaltet", Get<Label>("lblAlarmEnabled").Text);
    }

    [Fact]
    public void Start_with_a_german_system_culture_opens_in_german() {
        // Runs the program's own exe as a separate mono process with a German locale in its
        // environment.
        string exe = new Uri(typeof(mainForm).Assembly.CodeBase).LocalPath;
        var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false };
        start.EnvironmentVariables["LANG"] = "de_DE.UTF-8";
        start.EnvironmentVariables["LC_ALL"] = "de_DE.UTF-8";
        using (Process program = Process.Start(start)) {
            try {
                // Up to 20 s for a window named Wecker to appear; the process is killed whatever
                // the outcome.
                Assert.True(WaitFor(() => WindowNames().Contains("\"Wecker\""), 20000));
            } finally {
                program.Kill();
            }
        }
    }

    // the names of the windows on the display
    static string WindowNames() {
        // xwininfo prints the display's whole window tree, with each window name in quotes.
        var info = new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true };
        using (Process p = Process.Start(info)) {
            string names = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return names;
        }
    }

    [Fact]
    public void Gradual_volume_raises_test_playback_a_step_a_tick_up_to_the_slider() {
        Start(Wav("tune", 5));
        Modal(() => Click("btnSettings"), f => {
            Field<CheckBox>(f, "chkGradualVolume").Checked = true;
            Field<Button>(f, "btnOK").PerformClick();
        });
        // Slider at 120: the steps give 50, then 100, then stop at the slider's 120.
        Get<TrackBar>("volumeControl").Value = 120;
        Click("btnTest");
        int n = Log().Length;
        // tick at once instead of every 2 s
        Get<System.Windows.Forms.Timer>("volumeTimer").Interval = 20;
        // 500 ms at a 20 ms interval is enough ticks to reach the top; the log after n holds just
        // the three steps.
        Pump(500);
        Assert.Equal(new[] { "setaudio MediaFile volume to 50", "setaudio MediaFile volume to 100", "setaudio MediaFile volume to 120" }, LogAfter(n));
        Click("btnTest");
    }
}
