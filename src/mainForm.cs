/*
 * Runs a Windows alarm clock that plays a rotating list of audio files at a chosen time of day.
 * The form keeps the wakeup time, snooze length, time format and song paths in application
 * settings. It loads them in the constructor and saves them when the user confirms closing.
 * Playback goes through MCI: a Media object is asked to open, pause, resume, stop, seek and set
 * volume, while this form sends the play command itself with a notify flag. WndProc turns the
 * resulting window message into a move to the next song. Four WinForms timers, all ticking on the
 * UI thread, drive the alarm, snooze, clock display and gradual volume.
 */
using System;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using riseandshine.Properties;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using System.Globalization;

namespace riseandshine {
    /// <summary>
    /// The constructor hands this instance to the Settings, timeSetter and Media objects through
    /// InstanceRef, so the internal fields and methods here are reachable from them.
    /// </summary>
    public class mainForm : Form {
        /// <summary>
        /// mciSendString sends a textual MCI command; with the notify flag, MCI posts a completion
        /// message to the given window handle, which WndProc then receives.
        /// </summary>
        [DllImport("winmm.dll")]
        static extern long mciSendString(string strCommand, StringBuilder strReturn, int iReturnLength, IntPtr hwndCallback);
        [DllImport("winmm.dll")]
        static extern int mciGetErrorString(long l1, StringBuilder s1, int l2);

        // INITIALIZE SOME DATA
        Queue songsToPlay = new Queue();
        /// <summary>
        /// Looks up localized strings in the riseandshine.lang.lang resources; every GetString call
        /// passes culture, which is first set in mainForm_Load.
        /// </summary>
        ResourceManager rm = new ResourceManager("riseandshine.lang.lang", typeof(riseandshine.mainForm).Assembly);

        /// <summary>
        /// Only the time of day matters for scheduling, because the delay is reduced modulo 24
        /// hours. A Year of 1 is DateTime's default and means no time has been saved yet.
        /// </summary>
        DateTime wakeupTime;
        internal Settings frmSettings = new Settings();
        internal timeSetter frmTimeSetter = new timeSetter();

        /// <summary>
        /// alarmEnabled decides whether setWakeupTime reschedules. playingMode gates snooze,
        /// close-time stopping and the next-song step in WndProc. testingMode picks the test button
        /// caption.
        /// </summary>
        internal struct state_struct {
            internal bool alarmEnabled;
            internal bool testingMode;
            internal bool playingMode;
            internal bool exitingMode;
        }
        internal state_struct state;

        /// <summary>
        /// Fires once at the wakeup time, then rearms itself every 24 hours until the alarm is
        /// disabled.
        /// </summary>
        System.Windows.Forms.Timer wakeupTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// One-shot timer started by snooze; its tick resumes the paused playback.
        /// </summary>
        System.Windows.Forms.Timer snoozeTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Refreshes the clock label each second, using timeMode as the format string.
        /// </summary>
        System.Windows.Forms.Timer currentTimeTimer = new System.Windows.Forms.Timer();
        internal riseandshine.Properties.Settings settings = riseandshine.Properties.Settings.Default;
        /// <summary>
        /// When true, each volumeTimer tick raises the playback volume by one slider tick until it
        /// reaches the slider value.
        /// </summary>
        internal bool gradualVolume = false;

        private Media mainMedia = new Media();

        internal CultureInfo culture;
        /// <summary>
        /// Holds a CultureInfo for each satellite resource folder found next to the executable;
        /// filled in the constructor and searched by CheckLanguage.
        /// </summary>
        internal ArrayList locales;

        /// <summary>
        /// Snooze length in minutes; btnSnooze_Click converts it to milliseconds.
        /// </summary>
        internal int snoozeTime;
        private string sCommand;
        /// <summary>
        /// Volume reached so far during a gradual ramp; reset to 0 when a test playback is stopped.
        /// </summary>
        internal int currGradualVolume;
        /// <summary>
        /// DateTime format string used for both the alarm and current-time labels.
        /// </summary>
        internal string timeMode;
        internal string currlang;
        internal string currclockmode;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnSetWakeupTime;
        public System.Windows.Forms.Label lblAlarmTimeDisplay;
        private System.Windows.Forms.OpenFileDialog chooseSongDialog;
        private System.Windows.Forms.Button btnChooseSong;
        private System.Windows.Forms.Label lblAlarmEnabled;
        private System.Windows.Forms.Button btnEnableAlarm;
        private System.Windows.Forms.Label lblSongToPlay;
        private System.Windows.Forms.Label lblChosenSong;
        private System.Windows.Forms.Label lblCurrentTimeDisplay;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.Button btnSnooze;
        private System.Windows.Forms.Button btnStopAlarm;
        private System.Windows.Forms.Label lblCurrentTime;
        private System.Windows.Forms.Label lblAlarmTime;
        private System.Windows.Forms.NotifyIcon taskBarIcon;
        private System.Windows.Forms.Button btnMinToTray;
        private System.Windows.Forms.TrackBar volumeControl;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Label lblTestPlayback;
        private System.Windows.Forms.Label lblVolume;
        private System.Windows.Forms.Timer volumeTimer;
        private System.Windows.Forms.ListBox lbSongList;
        private System.Windows.Forms.ContextMenuStrip cntxShowApp;
        private System.Windows.Forms.ToolStripMenuItem mnuShowApp;


        /// <summary>
        /// Order matters here: InitializeComponent creates the controls used below, and
        /// initConfigSettings runs last because it writes to lbSongList, volumeControl and
        /// mainMedia.
        /// </summary>
        public mainForm() {
            InitializeComponent();

            // let us use all the cross-thread stuff
            Control.CheckForIllegalCrossThreadCalls = false;

            // set the current values
            snoozeTime = 9;
            currlang = "English";

            // init child forms
            frmSettings.InstanceRef = this;
            frmTimeSetter.InstanceRef = this;
            mainMedia.InstanceRef = this;

            // finally, let's check out what languages are available
            // by getting a directorylisting and comparing the -?? directories with the special appended names

            DirectoryInfo d = new DirectoryInfo(Application.StartupPath);
            // Matches any five-character name with a hyphen in the middle, such as en-US, in the
            // startup folder.
            FileSystemInfo[] fsi = d.GetFileSystemInfos("??-??");

            // The designer makes the tray icon visible, so it is hidden here until the form is
            // sent to the tray.
            taskBarIcon.Visible = false;


            // add all the available languages to our language list
            locales = new ArrayList();
            for (int i = 0; i < fsi.Length; i++) {
                // A folder counts as a language only when it holds the satellite assembly
                // riseandshine.resources.dll.
                FileInfo fi = new FileInfo(fsi[i] + Path.DirectorySeparatorChar.ToString() + "riseandshine.resources.dll");
                if (fi.Exists) {
                    // Pulls the culture code out of the full path; for example, a folder path
                    // ending in de-DE yields de-DE.
                    Match m = Regex.Match(fsi[i].FullName, "[a-z]{2}-[A-Z]{2,3}");
                    locales.Add(CultureInfo.GetCultureInfo(m.ToString()));
                }
            }

            // set the timer event
            wakeupTimer.Tick += new EventHandler(TimerEventProcessor);
            volumeTimer.Tick += new EventHandler(VolumeEventProcessor);
            snoozeTimer.Tick += new EventHandler(SnoozeTimerEventProcessor);
            currentTimeTimer.Tick += new EventHandler(currentTimeTimerEventProcessor);

            // let's go baby, getting current time!
            currentTimeTimer.Interval = 1000;
            currentTimeTimer.Start();


            // do the bulk moving of our config settings 
            initConfigSettings();

        }

        /// <summary>
        /// Copies the saved settings into fields, the alarm label, the song list, mainMedia and the
        /// slider.
        /// </summary>
        internal void initConfigSettings() {
            wakeupTime = settings.wakeupTime;
            snoozeTime = settings.snoozeTime;
            timeMode = settings.timeMode;
            currclockmode = settings.currclockmode;


            // Year 1 means no alarm time was stored, so the label keeps its designer text.
            if (wakeupTime.Year != 1) {
                lblAlarmTimeDisplay.Text = settings.wakeupTime.ToString(settings.timeMode);
            }
            
            // songsLocation is a comma-separated list with a trailing comma, as written by
            // closingConfigSettings; the empty piece after the last comma is skipped below.
            songsToPlay.Clear();
            string[] songLocations = settings.songsLocation.Split(',');

            foreach(string song in songLocations) {
                // ignore any chances that song could be an empty "" or null string
                if (song != "") {
                    songsToPlay.Enqueue(song);
                    // The inner replace drops everything up to the last directory separator, and
                    // the outer one drops a dot plus three or four trailing characters. So
                    // C:\Music\wake.mp3 is listed as wake.
                    lbSongList.Items.Add(Regex.Replace(Regex.Replace(song, @"^.*\" + Path.DirectorySeparatorChar, ""), @"\u002E.{3,4}$", ""));
                    lbSongList.Visible = true;
                }
            }
            if (songsToPlay.Count != 0) {
                // The queue head is the file opened in mainMedia; goNextSong and btnChooseSong
                // keep this true by reopening the new head.
                mainMedia.open( (string) songsToPlay.Peek());
            }

                 
            // -1 marks a volume that was never saved, so the designer default of 500 stays.
            if (settings.appVolumeBar != -1) {
                volumeControl.Value = settings.appVolumeBar;
                mainMedia.setVolume(settings.appVolumeBar);
            }

        }

        /// <summary>
        /// Mirror of initConfigSettings, called from OnClosing once the user confirms exit.
        /// </summary>
        internal void closingConfigSettings() {            
            settings.wakeupTime = wakeupTime;
            settings.snoozeTime = snoozeTime;
            settings.timeMode = timeMode;
            settings.currclockmode = currclockmode;

            // Each path gets a trailing comma; for example, two songs give "a.mp3,b.mp3,".
            string songLocations ="";
            foreach (string song in songsToPlay) {
                songLocations += song + ",";
            }
            settings.songsLocation = songLocations;

            settings.appVolumeBar = volumeControl.Value;

            // save the state
            settings.Save();
        }

        public bool isExiting() {
            return state.exitingMode;
        }

        public bool isPlaying() {
            return state.playingMode;
        }

        /// <summary>
        /// If the alarm is already armed, the running timer is restarted with the new delay.
        /// Otherwise only the field changes, and btnEnableAlarm computes the delay later.
        /// </summary>
        internal void setWakeupTime( DateTime dt) {
            wakeupTime = dt;

            // reset the timer if we are sleeping
            if (state.alarmEnabled) {
                TimeSpan diff = wakeupTime - DateTime.Now;
                // Adding three days (259200000 ms) before taking the remainder of one day
                // (86400000 ms) turns a past time into its next occurrence. For example, a wakeup
                // stored as 07:00 two days ago, read at 23:00, gives -40 h + 72 h = 32 h, and 32 h
                // mod 24 h = 8 h. A time 72 hours or more in the past stays non-positive, and an
                // exact multiple of 24 hours gives 0; both lead to the error message.
                double timeToWakeup = diff.TotalMilliseconds + 259200000;
                timeToWakeup = timeToWakeup % 86400000;
                if (timeToWakeup > 0) {
                    wakeupTimer.Stop();
                    // The remainder is below 86400000, so the cast to int cannot overflow.
                    wakeupTimer.Interval = (int)timeToWakeup;
                    wakeupTimer.Start();
                } else {
                    MessageBox.Show(rm.GetString("msgFutureTime", culture), rm.GetString("msgError", culture), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        internal DateTime getWakeupTime() {
            return wakeupTime;
        }

        /// <summary>
        /// CheckLanguage must resolve culture before InitializeText runs, since every caption
        /// lookup passes it. The call to volumeControl_Scroll pushes the slider value to mainMedia.
        /// </summary>
        private void mainForm_Load(object sender, EventArgs e) {
            // update current time to the time in config. i know its late but cmoon!  =b

            btnSnooze.Enabled = false;
            culture = CultureInfo.CurrentCulture;
            CheckLanguage();
            InitializeText();

            lblCurrentTimeDisplay.Text = DateTime.Now.ToString(settings.timeMode);

            volumeControl_Scroll(null, null);
        }


        /// <summary>
        /// Asks for confirmation, and answering No sets Cancel so the form stays open. Otherwise
        /// the settings are saved and any playback is stopped.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            DialogResult dr = MessageBox.Show(rm.GetString("msgExit", culture), "", MessageBoxButtons.YesNo);

            if (dr == DialogResult.No) {
                e.Cancel = true;
            } else {
                state.exitingMode = true;
                closingConfigSettings();

                // close any media file that is open
                if (state.playingMode) {
                    mainMedia.stop();
                    state.playingMode = false;
                }
            }
        }

        /// <summary>
        /// Stops the timer and plays the opened song if the queue has any. It then rearms for 24
        /// hours, so the alarm repeats daily even when nothing played.
        /// </summary>
        private void TimerEventProcessor(Object o, EventArgs e) {
   
            // stop the alarm, destroy the timer, play the song
            this.wakeupTimer.Stop();

            if (songsToPlay.Count > 0) {
                // The notify flag makes MCI post a message to this window when playback ends, and
                // WndProc uses that message to advance the playlist.
                sCommand = "play " + "MediaFile" + " notify";            
                mciSendString(sCommand, null, 0, this.Handle);
                state.playingMode = true;
            } else {
                MessageBox.Show(rm.GetString("msgNoSongSelected", culture));
            }

            // ring it again in 24 hours!  well, 60seconds*60minutes*24hours*1000miliseconds = 86,400,000 ms
            this.wakeupTimer.Interval = 86400000;
            this.wakeupTimer.Start();
        }

        private void SnoozeTimerEventProcessor(Object o, EventArgs e) {
            this.snoozeTimer.Stop();
            mainMedia.resume();
            state.playingMode = true;
        }


        /// <summary>
        /// Runs every 2000 ms while volumeTimer is on. Starting at 0 with the slider at 500 and a
        /// tick frequency of 50, the volume reaches 500 after ten ticks, about 20 seconds; Math.Min
        /// keeps the last step from overshooting.
        /// </summary>
        private void VolumeEventProcessor(Object myObject, EventArgs myEventArgs) {
            // gradual volume: one slider step a tick, up to the slider's value
            if (gradualVolume && currGradualVolume < volumeControl.Value) {
                currGradualVolume = Math.Min(currGradualVolume + volumeControl.TickFrequency, volumeControl.Value);
                mainMedia.setVolume(currGradualVolume);
            }
		}

        /// <summary>
        /// Reads state for the test button and alarm label, so calling it again brings all captions
        /// in line with the current culture and state.
        /// </summary>
        internal void InitializeText() {
            this.Text = rm.GetString("frmMainForm", culture);

            btnChooseSong.Text = rm.GetString("btnChooseSong", culture);
            btnEnableAlarm.Text = rm.GetString("btnEnableAlarm", culture);
            btnMinToTray.Text = rm.GetString("btnMinToTray", culture);
            btnSettings.Text = rm.GetString("btnSettings", culture);
            btnSetWakeupTime.Text = rm.GetString("btnSetWakeupTime", culture);
            btnSnooze.Text = rm.GetString("btnSnooze", culture);
            btnStopAlarm.Text = rm.GetString("btnStopAlarm", culture);


            if (state.testingMode) {
                btnTest.Text = rm.GetString("msgStop", culture);
            } else {
                btnTest.Text = rm.GetString("msgStart", culture);
            }

            
            if (state.alarmEnabled == false) {
                lblAlarmEnabled.Text = rm.GetString("lblAlarmEnabled_no", culture);
            } else {
                lblAlarmEnabled.Text = rm.GetString("lblAlarmEnabled_yes", culture);
            }

            if (songsToPlay != null) {
                lblChosenSong.Text = rm.GetString("lblChosenSong", culture);
            }

            lblAlarmTime.Text = rm.GetString("lblAlarmTime", culture);
            lblCurrentTime.Text = rm.GetString("lblCurrentTime", culture);
            lblTestPlayback.Text = rm.GetString("lblTestPlayback", culture);
            lblVolume.Text = rm.GetString("lblVolume", culture);
            lblSongToPlay.Text = rm.GetString("lblSongToPlay", culture);

        }



        /// <summary>
        /// Formats with the timeMode field, so a change to timeMode shows on the next tick.
        /// </summary>
        internal void currentTimeTimerEventProcessor(Object myObject, EventArgs myEventArgs) {
            // convert the current time to a string; add a leading 0 if necessary.  just another way to do that thing
            // you did in PHP; ehh?

            lblCurrentTimeDisplay.Text = DateTime.Now.ToString(timeMode);
           
        }

        private void btnSetWakeupTime_Click(object sender, EventArgs e) {
            frmTimeSetter.ShowDialog();
        }

        /// <summary>
        /// Shows a multi-select picker for mp3 and wav files; a confirmed choice replaces the whole
        /// playlist.
        /// </summary>
        private void btnChooseSong_Click(object sender, EventArgs e) {

            chooseSongDialog.Title = "Choose your song; multiple songs can be selected";
            chooseSongDialog.Multiselect = true;
            chooseSongDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            chooseSongDialog.Filter = rm.GetString("msgFileTypes", culture) + " - *.mp3 or *.wav|*.mp3;*.wav";
            chooseSongDialog.FilterIndex = 1;
            chooseSongDialog.RestoreDirectory = true;

            if (chooseSongDialog.ShowDialog() == DialogResult.OK) {
                // only clear songsToPlay and songList if the user picks up a list of songs ## NOT CANCEL ##
                // you can think of this like a PUT method ;)  crazy (wait, i used lbSongList to hold our song names)

                if (chooseSongDialog.FileNames.Length != 0) {
                    // The queue and list are cleared only when files were actually picked.
                    lbSongList.Items.Clear();
                    songsToPlay.Clear();
                }

                foreach (string file in chooseSongDialog.FileNames) {
                    try {
                        songsToPlay.Enqueue(file);
                        lbSongList.Items.Add(Regex.Replace(Regex.Replace(file, @"^.*\" + Path.DirectorySeparatorChar, ""), @"\u002E.{3,4}$",""));
                        lbSongList.Visible = true;
                    } catch (SecurityException ex) {
                        // The user lacks appropriate permissions to read files, discover paths, etc.
                        MessageBox.Show("Security error. Please contact your administrator for details.\n\n" +
                            "Error message: " + ex.Message + "\n\n" +
                            "Details (send to Support):\n\n" + ex.StackTrace
                        );
                    } catch (Exception ex) {
                        // Could not load the file - probably related to Windows file system permissions.
                        MessageBox.Show("Cannot load the file: " + file.Substring(file.LastIndexOf('\\')) + ". You may not have permission to read the file, or " +
                            "it may be corrupt.\n\nReported error: " + ex.Message);
                    }
                }

                // Closing and reopening with the new queue head leaves mainMedia on the first
                // chosen file.
                mainMedia.close();
                mainMedia.open( (string)songsToPlay.Peek());
            }

        }

        /// <summary>
        /// Toggles the alarm. Disabling stops both timers and any playback, and re-enables the test
        /// button. Enabling needs at least one song and a positive delay; if either check fails,
        /// the method returns with alarmEnabled still false.
        /// </summary>
        private void btnEnableAlarm_Click(object sender, EventArgs e) {
            if (state.alarmEnabled) {
                // disable the alarm clock
                // stop any timer, stop the current playback, reset the current song to the first one and stop totally.
                state.alarmEnabled = false;
                wakeupTimer.Stop();
                snoozeTimer.Stop();
                lblAlarmEnabled.Text = rm.GetString("lblAlarmEnabled_no", culture);
                btnTest.Enabled = true;
                btnSnooze.Enabled = false;

                if (state.playingMode) {
                    mainMedia.stop();
                    state.playingMode = false;                    
                }
            } else {
                // Uses the same three-day-plus, modulo-one-day delay as setWakeupTime.
                TimeSpan diff = wakeupTime - DateTime.Now;
                double timeToWakeup = diff.TotalMilliseconds + 259200000;
                timeToWakeup = timeToWakeup % 86400000;

                if (songsToPlay.Count == 0) {
                    MessageBox.Show(rm.GetString("msgNoSongSelected", culture), rm.GetString("msgError", culture), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (timeToWakeup > 0) {
                    wakeupTimer.Interval = (int)timeToWakeup;
                    wakeupTimer.Start();
                } else {
                    MessageBox.Show(rm.GetString("msgFutureTime", culture), rm.GetString("msgError", culture), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                state.alarmEnabled = true;
                // The test button stays disabled while the alarm is armed; disabling the alarm
                // turns it back on.
                btnTest.Enabled = false;
                lblAlarmEnabled.Text = rm.GetString("lblAlarmEnabled_yes", culture);
                btnSnooze.Enabled = true;
            }
        }

        /// <summary>
        /// Seeds the dialog's spinner with the current snooze length before showing the dialog
        /// modally.
        /// </summary>
        private void btnSettings_Click(object sender, EventArgs e) {
            frmSettings.snoozeTimeUpDown.Value = snoozeTime;
            frmSettings.ShowDialog();
        }

        /// <summary>
        /// Does nothing unless something is playing. It pauses rather than stops, so the snooze
        /// tick can resume mid-song; the default of 9 minutes gives an interval of 540000 ms.
        /// </summary>
        private void btnSnooze_Click(object sender, EventArgs e) {
            if (state.playingMode) {
                // fire the timer in snoozeTime minutes, pause the media, set playingmode to false
                snoozeTimer.Interval = snoozeTime * 60 * 1000;     
                snoozeTimer.Start();
                mainMedia.pause();
                state.playingMode = false;
            }
        }

        /// <summary>
        /// Stops and rewinds the song and cancels any pending snooze. It leaves wakeupTimer
        /// running, so an armed alarm rings again at its next 24-hour tick.
        /// </summary>
        private void btnStopAlarm_Click(object sender, EventArgs e) {
            if (songsToPlay.Count == 0) {
                MessageBox.Show(rm.GetString("msgNoSongSelected", culture), rm.GetString("msgError", culture), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            
            mainMedia.stop();
            mainMedia.seekToStart();
            state.playingMode = false;
            snoozeTimer.Stop();
            btnTest.Text = rm.GetString("msgStart", culture);
            // in case if the snooze button was used
            btnSnooze.Enabled = true;
            btnEnableAlarm.Enabled = true;
        }

        private void taskBarIcon_MouseDoubleClick(object sender, MouseEventArgs e) {
            this.Show();
            this.taskBarIcon.Visible = false;
        }

        /// <summary>
        /// Hides the form and shows the tray icon; double-clicking the icon or choosing its Show
        /// menu item reverses this.
        /// </summary>
        private void btnMinToTray_Click(object sender, EventArgs e) {
            this.Hide();
            this.taskBarIcon.Text = "Rise and Shine";
            this.taskBarIcon.Visible = true;
        }


        // This is called every time the slider is adjusted
        private void volumeControl_Scroll(object sender, EventArgs e) {
            mainMedia.setVolume(volumeControl.Value);
        }

        /// <summary>
        /// Toggles a trial playback at the slider volume. While it runs, snooze and alarm arming
        /// are locked and the gradual-volume timer is started.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e) {
            // test whether the mp3 song is an actual mp3 song... 
            // or at least if is a file with read permissions

            if (songsToPlay.Count == 0) {
                MessageBox.Show(rm.GetString("msgNoSongSelected", culture), rm.GetString("msgError", culture), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            int originalValue = volumeControl.Value;
            if (state.playingMode == false) {
                // save the original volume value.. 
                originalValue = volumeControl.Value;

                // start playing the file
                mainMedia.setVolume(volumeControl.Value);

                sCommand = "play " + "MediaFile" + " notify";
                mciSendString(sCommand, null, 0, this.Handle);
                btnTest.Text = rm.GetString("msgStop", culture);
                state.testingMode = true;
                state.playingMode = true;
                btnSnooze.Enabled = false;
                btnEnableAlarm.Enabled = false;
                // volumeTimer ticks only change the volume when gradualVolume is true.
                volumeTimer.Start();
            } else {
                // stop playing the file
                mainMedia.stop();
                mainMedia.seekToStart();
                mainMedia.setVolume(originalValue);
                state.testingMode = false;
                state.playingMode = false;
                btnTest.Text = rm.GetString("msgStart", culture);
                if (state.alarmEnabled) {
                    btnSnooze.Enabled = true;
                }
                btnEnableAlarm.Enabled = true;

                // Resetting to 0 makes the next gradual ramp start from silence.
                currGradualVolume = 0;
                volumeTimer.Stop();
            }
        }

		/// <summary>
		/// Picks the culture for resource lookups from the discovered locales: an exact name match
		/// first, then the same two-letter language, then en-US. For example, fr-CA with only fr-FR
		/// installed resolves to fr-FR.
		/// </summary>
		private void CheckLanguage() {
            // first check all the locales if there is a match for culture's Name
            // RFC 1766 standard format (code [" - "])** subculture code ("-" country/region code)
            // eg: en-US

            for (int i = 0; i < locales.Count; i++) {
                if (((CultureInfo)locales[i]).Name == culture.Name) {
                    // ok, we found our culture and found a locale available
                    culture = (CultureInfo)locales[i];
                    return;
                }
            }
           
            // ok, check for two letter ISO language names (ISO 639-1)
            for (int i = 0; i < locales.Count; i++) {
                if (((CultureInfo)locales[i]).TwoLetterISOLanguageName == culture.TwoLetterISOLanguageName) {
                    // ok, we found a match.  set the culture to the first one we found
                    culture = (CultureInfo)locales[i];
                    return;
                }
            }

            // ok, nothing found still?  let's use English
            culture = CultureInfo.CreateSpecificCulture("en-US");
            return;
		}

        /// <summary>
        /// Rotates the queue: the finished head moves to the tail and the new head is opened, so
        /// A,B,C becomes B,C,A with B open. With a single song, that song is rewound instead. In
        /// both cases playback restarts with notify, so the chain continues.
        /// </summary>
        public void goNextSong() {
            mciGetErrorString(0, null, 0);

            if (songsToPlay.Count > 0) {
                if (songsToPlay.Count > 1) {
                    string song = (string) songsToPlay.Dequeue();
                    mainMedia.close();

                    mainMedia.open((string) songsToPlay.Peek());
                    songsToPlay.Enqueue(song);
                } else {
                    mainMedia.seekToStart();
                }

                sCommand = "play " + "MediaFile" + " notify";
                mciSendString(sCommand, null, 0, this.Handle);          
            }
        }

        /// <summary>
        /// Message 953 is acted on only while playingMode is set, so it does not restart playback
        /// after stop, snooze or close. Every message still reaches base.WndProc.
        /// </summary>
        protected override void WndProc(ref Message m) {
            if (state.playingMode && m.Msg==953) {
                goNextSong();
            }

            base.WndProc(ref m);
        }

        private void mnuShowApp_Click(object sender, EventArgs e) {
            this.Show();
            this.taskBarIcon.Visible = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // components owns the tray icon, its context menu and volumeTimer, so disposing it
            // releases them.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Designer layout. volumeControl ranges from 0 to 1000 with ticks of 50, which is the step
        /// VolumeEventProcessor uses, and volumeTimer ticks every 2000 ms.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mainForm));
            this.btnSetWakeupTime = new System.Windows.Forms.Button();
            this.lblAlarmTimeDisplay = new System.Windows.Forms.Label();
            this.chooseSongDialog = new System.Windows.Forms.OpenFileDialog();
            this.btnChooseSong = new System.Windows.Forms.Button();
            this.lblAlarmEnabled = new System.Windows.Forms.Label();
            this.btnEnableAlarm = new System.Windows.Forms.Button();
            this.lblSongToPlay = new System.Windows.Forms.Label();
            this.lblChosenSong = new System.Windows.Forms.Label();
            this.lblCurrentTimeDisplay = new System.Windows.Forms.Label();
            this.btnSettings = new System.Windows.Forms.Button();
            this.btnSnooze = new System.Windows.Forms.Button();
            this.btnStopAlarm = new System.Windows.Forms.Button();
            this.lblCurrentTime = new System.Windows.Forms.Label();
            this.lblAlarmTime = new System.Windows.Forms.Label();
            this.taskBarIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.cntxShowApp = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuShowApp = new System.Windows.Forms.ToolStripMenuItem();
            this.btnMinToTray = new System.Windows.Forms.Button();
            this.volumeControl = new System.Windows.Forms.TrackBar();
            this.btnTest = new System.Windows.Forms.Button();
            this.lblTestPlayback = new System.Windows.Forms.Label();
            this.lblVolume = new System.Windows.Forms.Label();
            this.volumeTimer = new System.Windows.Forms.Timer(this.components);
            this.lbSongList = new System.Windows.Forms.ListBox();
            this.cntxShowApp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.volumeControl)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSetWakeupTime
            // 
            this.btnSetWakeupTime.AutoEllipsis = true;
            this.btnSetWakeupTime.Location = new System.Drawing.Point(49, 61);
            this.btnSetWakeupTime.Name = "btnSetWakeupTime";
            this.btnSetWakeupTime.Size = new System.Drawing.Size(142, 31);
            this.btnSetWakeupTime.TabIndex = 2;
            this.btnSetWakeupTime.Text = "Set Wakeup Time";
            this.btnSetWakeupTime.UseVisualStyleBackColor = true;
            this.btnSetWakeupTime.Click += new System.EventHandler(this.btnSetWakeupTime_Click);
            // 
            // lblAlarmTimeDisplay
            // 
            this.lblAlarmTimeDisplay.AutoEllipsis = true;
            this.lblAlarmTimeDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAlarmTimeDisplay.Location = new System.Drawing.Point(218, 108);
            this.lblAlarmTimeDisplay.Name = "lblAlarmTimeDisplay";
            this.lblAlarmTimeDisplay.Size = new System.Drawing.Size(152, 29);
            this.lblAlarmTimeDisplay.TabIndex = 1;
            this.lblAlarmTimeDisplay.Text = "HH:MM:SS";
            this.lblAlarmTimeDisplay.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnChooseSong
            // 
            this.btnChooseSong.AutoEllipsis = true;
            this.btnChooseSong.Location = new System.Drawing.Point(197, 61);
            this.btnChooseSong.Name = "btnChooseSong";
            this.btnChooseSong.Size = new System.Drawing.Size(152, 31);
            this.btnChooseSong.TabIndex = 3;
            this.btnChooseSong.Text = "Choose Song";
            this.btnChooseSong.UseVisualStyleBackColor = true;
            this.btnChooseSong.Click += new System.EventHandler(this.btnChooseSong_Click);
            // 
            // lblAlarmEnabled
            // 
            this.lblAlarmEnabled.AutoEllipsis = true;
            this.lblAlarmEnabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAlarmEnabled.Location = new System.Drawing.Point(49, 337);
            this.lblAlarmEnabled.Name = "lblAlarmEnabled";
            this.lblAlarmEnabled.Size = new System.Drawing.Size(300, 20);
            this.lblAlarmEnabled.TabIndex = 5;
            this.lblAlarmEnabled.Text = "Alarm Disabled";
            this.lblAlarmEnabled.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnEnableAlarm
            // 
            this.btnEnableAlarm.AutoEllipsis = true;
            this.btnEnableAlarm.Location = new System.Drawing.Point(49, 180);
            this.btnEnableAlarm.Name = "btnEnableAlarm";
            this.btnEnableAlarm.Size = new System.Drawing.Size(142, 23);
            this.btnEnableAlarm.TabIndex = 4;
            this.btnEnableAlarm.Text = "Enable/Disable Alarm";
            this.btnEnableAlarm.UseVisualStyleBackColor = true;
            this.btnEnableAlarm.Click += new System.EventHandler(this.btnEnableAlarm_Click);
            // 
            // lblSongToPlay
            // 
            this.lblSongToPlay.AutoEllipsis = true;
            this.lblSongToPlay.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSongToPlay.Location = new System.Drawing.Point(11, 368);
            this.lblSongToPlay.Name = "lblSongToPlay";
            this.lblSongToPlay.Size = new System.Drawing.Size(113, 20);
            this.lblSongToPlay.TabIndex = 7;
            this.lblSongToPlay.Text = "Song to Play:";
            // 
            // lblChosenSong
            // 
            this.lblChosenSong.AutoEllipsis = true;
            this.lblChosenSong.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblChosenSong.Location = new System.Drawing.Point(130, 368);
            this.lblChosenSong.Name = "lblChosenSong";
            this.lblChosenSong.Size = new System.Drawing.Size(251, 20);
            this.lblChosenSong.TabIndex = 8;
            this.lblChosenSong.Text = "None yet selected.";
            // 
            // lblCurrentTimeDisplay
            // 
            this.lblCurrentTimeDisplay.AutoEllipsis = true;
            this.lblCurrentTimeDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentTimeDisplay.Location = new System.Drawing.Point(218, 137);
            this.lblCurrentTimeDisplay.Name = "lblCurrentTimeDisplay";
            this.lblCurrentTimeDisplay.Size = new System.Drawing.Size(152, 29);
            this.lblCurrentTimeDisplay.TabIndex = 10;
            this.lblCurrentTimeDisplay.Text = "HH:MM:SS";
            this.lblCurrentTimeDisplay.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnSettings
            // 
            this.btnSettings.AutoEllipsis = true;
            this.btnSettings.Location = new System.Drawing.Point(49, 28);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(300, 27);
            this.btnSettings.TabIndex = 1;
            this.btnSettings.Text = "Settings";
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // btnSnooze
            // 
            this.btnSnooze.AutoEllipsis = true;
            this.btnSnooze.Location = new System.Drawing.Point(49, 209);
            this.btnSnooze.Name = "btnSnooze";
            this.btnSnooze.Size = new System.Drawing.Size(300, 96);
            this.btnSnooze.TabIndex = 6;
            this.btnSnooze.Text = "Snooze";
            this.btnSnooze.UseVisualStyleBackColor = true;
            this.btnSnooze.Click += new System.EventHandler(this.btnSnooze_Click);
            // 
            // btnStopAlarm
            // 
            this.btnStopAlarm.AutoEllipsis = true;
            this.btnStopAlarm.Location = new System.Drawing.Point(197, 180);
            this.btnStopAlarm.Name = "btnStopAlarm";
            this.btnStopAlarm.Size = new System.Drawing.Size(152, 23);
            this.btnStopAlarm.TabIndex = 5;
            this.btnStopAlarm.Text = "Stop Alarm";
            this.btnStopAlarm.UseVisualStyleBackColor = true;
            this.btnStopAlarm.Click += new System.EventHandler(this.btnStopAlarm_Click);
            // 
            // lblCurrentTime
            // 
            this.lblCurrentTime.AutoEllipsis = true;
            this.lblCurrentTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentTime.Location = new System.Drawing.Point(44, 137);
            this.lblCurrentTime.Name = "lblCurrentTime";
            this.lblCurrentTime.Size = new System.Drawing.Size(168, 29);
            this.lblCurrentTime.TabIndex = 14;
            this.lblCurrentTime.Text = "Current Time:";
            // 
            // lblAlarmTime
            // 
            this.lblAlarmTime.AutoEllipsis = true;
            this.lblAlarmTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAlarmTime.Location = new System.Drawing.Point(44, 108);
            this.lblAlarmTime.Name = "lblAlarmTime";
            this.lblAlarmTime.Size = new System.Drawing.Size(160, 29);
            this.lblAlarmTime.TabIndex = 4;
            this.lblAlarmTime.Text = "Alarm Time:";
            // 
            // taskBarIcon
            // 
            this.taskBarIcon.ContextMenuStrip = this.cntxShowApp;
            this.taskBarIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("taskBarIcon.Icon")));
            this.taskBarIcon.Text = "taskBarIcon";
            this.taskBarIcon.Visible = true;
            this.taskBarIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.taskBarIcon_MouseDoubleClick);
            // 
            // cntxShowApp
            // 
            this.cntxShowApp.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuShowApp});
            this.cntxShowApp.Name = "contextMenuStrip1";
            this.cntxShowApp.Size = new System.Drawing.Size(185, 48);
            // 
            // mnuShowApp
            // 
            this.mnuShowApp.Name = "mnuShowApp";
            this.mnuShowApp.Size = new System.Drawing.Size(184, 22);
            this.mnuShowApp.Text = "Show Rise and Shine";
            this.mnuShowApp.Click += new System.EventHandler(this.mnuShowApp_Click);
            // 
            // btnMinToTray
            // 
            this.btnMinToTray.Location = new System.Drawing.Point(49, 311);
            this.btnMinToTray.Name = "btnMinToTray";
            this.btnMinToTray.Size = new System.Drawing.Size(300, 23);
            this.btnMinToTray.TabIndex = 7;
            this.btnMinToTray.Text = "Minimize to Tray";
            this.btnMinToTray.UseVisualStyleBackColor = true;
            this.btnMinToTray.Click += new System.EventHandler(this.btnMinToTray_Click);
            // 
            // volumeControl
            // 
            this.volumeControl.Location = new System.Drawing.Point(49, 513);
            this.volumeControl.Maximum = 1000;
            this.volumeControl.Name = "volumeControl";
            this.volumeControl.Size = new System.Drawing.Size(300, 45);
            this.volumeControl.TabIndex = 9;
            this.volumeControl.TickFrequency = 50;
            this.volumeControl.Value = 500;
            this.volumeControl.Scroll += new System.EventHandler(this.volumeControl_Scroll);
            // 
            // btnTest
            // 
            this.btnTest.AutoEllipsis = true;
            this.btnTest.Location = new System.Drawing.Point(159, 460);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(75, 23);
            this.btnTest.TabIndex = 8;
            this.btnTest.Text = "Start";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // lblTestPlayback
            // 
            this.lblTestPlayback.AutoEllipsis = true;
            this.lblTestPlayback.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTestPlayback.Location = new System.Drawing.Point(11, 460);
            this.lblTestPlayback.Name = "lblTestPlayback";
            this.lblTestPlayback.Size = new System.Drawing.Size(142, 20);
            this.lblTestPlayback.TabIndex = 19;
            this.lblTestPlayback.Text = "Test Playback:";
            // 
            // lblVolume
            // 
            this.lblVolume.AutoEllipsis = true;
            this.lblVolume.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVolume.Location = new System.Drawing.Point(53, 490);
            this.lblVolume.Name = "lblVolume";
            this.lblVolume.Size = new System.Drawing.Size(296, 20);
            this.lblVolume.TabIndex = 22;
            this.lblVolume.Text = "Volume:";
            this.lblVolume.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // volumeTimer
            // 
            this.volumeTimer.Interval = 2000;
            // 
            // lbSongList
            // 
            this.lbSongList.BackColor = System.Drawing.SystemColors.MenuBar;
            this.lbSongList.FormattingEnabled = true;
            this.lbSongList.Location = new System.Drawing.Point(131, 371);
            this.lbSongList.Name = "lbSongList";
            this.lbSongList.Size = new System.Drawing.Size(250, 69);
            this.lbSongList.TabIndex = 23;
            this.lbSongList.Visible = false;
            // 
            // mainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(393, 564);
            this.Controls.Add(this.lbSongList);
            this.Controls.Add(this.lblVolume);
            this.Controls.Add(this.lblTestPlayback);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.volumeControl);
            this.Controls.Add(this.btnMinToTray);
            this.Controls.Add(this.lblAlarmTime);
            this.Controls.Add(this.lblCurrentTime);
            this.Controls.Add(this.btnStopAlarm);
            this.Controls.Add(this.btnSnooze);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.lblCurrentTimeDisplay);
            this.Controls.Add(this.lblChosenSong);
            this.Controls.Add(this.lblSongToPlay);
            this.Controls.Add(this.btnEnableAlarm);
            this.Controls.Add(this.lblAlarmEnabled);
            this.Controls.Add(this.btnChooseSong);
            this.Controls.Add(this.lblAlarmTimeDisplay);
            this.Controls.Add(this.btnSetWakeupTime);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "mainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Alarm Clock";
            this.Load += new System.EventHandler(this.mainForm_Load);
            this.cntxShowApp.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.volumeControl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


    }

}
