/*
 * Runs a setup wizard window that goes from a welcome screen through three panels: choose a
 * folder, copy files, then a done screen. The install itself runs on a worker thread through
 * Installer.Install, and its progress callbacks are sent back to the UI through the Dispatcher.
 * While the window is open, looping animations, drifting particles and a timed carousel of feature
 * slides play. The free-space check compares the chosen drive against a payload size measured in
 * the background. Two App switches change the flow: UpdateMode clicks through the install
 * automatically, and SnapDir makes the window capture each screen to a PNG and then exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Path = System.IO.Path;
using WF = System.Windows.Forms;

namespace CallaVel
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Started when the flow panel appears and stopped by Back and by the done screen; clicking
        /// a dot or chip restarts it, so a slide picked by hand stays up for a full 4.2 seconds.
        /// </summary>
        readonly DispatcherTimer _slideTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(4.2) };
        /// <summary>
        /// Each tuple holds the ellipse, its x as a fraction of the canvas width, its starting y as
        /// a fraction, its rise speed in canvas heights per second, and a phase in radians (0 to
        /// 6.28). Tick reads these values every frame.
        /// </summary>
        readonly List<Tuple<Ellipse, double, double, double, double>> _particles = new List<Tuple<Ellipse, double, double, double, double>>();
        /// <summary>
        /// A fixed seed gives the same particle layout, sizes and colours on every run.
        /// </summary>
        readonly Random _rnd = new Random(7);
        /// <summary>
        /// Reference time for Tick, so particle positions depend on elapsed time and not on how
        /// many frames have run.
        /// </summary>
        DateTime _t0 = DateTime.Now;
        /// <summary>
        /// A new source is created for each install attempt; Close_Click cancels it.
        /// </summary>
        CancellationTokenSource _cts;
        /// <summary>
        /// True only while Install_Click is awaiting the installer; Close_Click uses it to ask
        /// before stopping.
        /// </summary>
        bool _installing;
        /// <summary>
        /// Set only after a successful install, or in snapshot mode; ShowDone shows it and
        /// Launch_Click starts the app from it.
        /// </summary>
        string _installedFolder;
        /// <summary>
        /// Payload size in bytes. It stays 0 until the background measurement finishes, and also
        /// when the measurement fails; UpdateSpace treats 0 as no known requirement.
        /// </summary>
        long _needBytes;

        public MainWindow()
        {
            InitializeComponent();
            VersionText.Text = "VERSION " + Installer.Version;
            PathBox.Text = Installer.ExistingFolder() ?? Installer.DefaultFolder;

            Loaded += (_, __) => StartAmbient();
            // Snapshot mode: SnapAll walks the screens and then shuts the application down.
            if (App.SnapDir != null) Loaded += async (_, __) => { await SnapAll(); };
            // Update mode presses Start and Install with null arguments after short delays;
            // Install_Click skips the license check in this mode.
            if (App.UpdateMode) Loaded += async (_, __) => { await Task.Delay(600); Start_Click(null, null); await Task.Delay(700); Install_Click(null, null); };
            // Must run before ShowSlide, which indexes Dots.Children and Chips.Children by slide
            // number.
            BuildDots();
            ShowSlide(0, false);
            // Wraps around: with 7 slides, index 6 goes to (6+1)%7 = 0.
            _slideTimer.Tick += (_, __) => ShowSlide((_slide + 1) % Slides.Length, true);

            // The size is measured off the UI thread. Any exception becomes 0, so t.Result does
            // not throw. ContinueWith runs on a pool thread, which is why the field and the UI are
            // updated through Dispatcher.Invoke.
            Task.Run(() => { try { return Installer.PayloadSize(); } catch { return 0L; } })
                .ContinueWith(t => Dispatcher.Invoke(() => { _needBytes = t.Result; UpdateSpace(); }));
        }

        // ---------- ambient ----------
        void StartAmbient()
        {
            // The scale goes 1.04 to 1.16 over 32 s and back because of AutoReverse, so one full
            // cycle takes 64 s. The same animation drives X and Y so the hero keeps its aspect
            // ratio.
            var breathe = new DoubleAnimation(1.04, 1.16, TimeSpan.FromSeconds(32))
            { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever, EasingFunction = new SineEase() };
            HeroScale.BeginAnimation(ScaleTransform.ScaleXProperty, breathe);
            HeroScale.BeginAnimation(ScaleTransform.ScaleYProperty, breathe);
            Float(OrbAT, 60, 40, 16);
            Float(OrbBT, -50, -40, 13);

            var pulse = new DoubleAnimation(0.92, 1.12, TimeSpan.FromSeconds(2.4))
            { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever, EasingFunction = new SineEase() };
            LogoGlowScale.BeginAnimation(ScaleTransform.ScaleXProperty, pulse);
            LogoGlowScale.BeginAnimation(ScaleTransform.ScaleYProperty, pulse);
            StartHalo.BeginAnimation(OpacityProperty, new DoubleAnimation(0.25, 0.85, TimeSpan.FromSeconds(1.6))
            { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever });

            // Ring1 turns slowly clockwise and Ring2 turns fast the other way, because its
            // animation runs from 360 to 0.
            Ring1.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0, 360, TimeSpan.FromSeconds(40)) { RepeatBehavior = RepeatBehavior.Forever });
            Ring2.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(360, 0, TimeSpan.FromSeconds(9)) { RepeatBehavior = RepeatBehavior.Forever });
            ScanY.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(-58, 58, TimeSpan.FromSeconds(1.8))
            { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever, EasingFunction = new SineEase() });
            DiskGlow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, new DoubleAnimation(26, 60, TimeSpan.FromSeconds(2.2))
            { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever });
            Shimmer.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(-90, 400, TimeSpan.FromSeconds(1.4))
            { RepeatBehavior = RepeatBehavior.Forever });

            // 46 particles with radius 0.8 to 3.0 (diameter 1.6 to 6), alpha 60 to 199 and speed
            // 0.006 to 0.026 canvas heights per second.
            for (int i = 0; i < 46; i++)
            {
                double sz = 0.8 + _rnd.NextDouble() * 2.2;
                var dot = new Ellipse
                {
                    Width = sz * 2, Height = sz * 2,
                    Fill = new SolidColorBrush(Color.FromArgb((byte)(60 + _rnd.Next(140)), 120, 190, 255))
                };
                Fx.Children.Add(dot);
                _particles.Add(Tuple.Create(dot, _rnd.NextDouble(), _rnd.NextDouble(),
                    0.006 + _rnd.NextDouble() * 0.02, _rnd.NextDouble() * 6.28));
            }
            // Fires once per rendered frame. OnClosed removes the handler.
            CompositionTarget.Rendering += Tick;
        }

        /// <summary>
        /// The Y leg runs at 0.8 of the X duration, for example 16 s against 12.8 s, so the two
        /// motions drift out of step instead of tracing one fixed line.
        /// </summary>
        static void Float(TranslateTransform t, double dx, double dy, double seconds)
        {
            t.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(0, dx, TimeSpan.FromSeconds(seconds))
            { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever, EasingFunction = new SineEase() });
            t.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(0, dy, TimeSpan.FromSeconds(seconds * 0.8))
            { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever, EasingFunction = new SineEase() });
        }

        /// <summary>
        /// Positions are computed from elapsed time, so particle speed does not depend on frame
        /// rate.
        /// </summary>
        void Tick(object sender, EventArgs e)
        {
            double w = Fx.ActualWidth, h = Fx.ActualHeight;
            // Before layout the canvas width is 0, and there is nothing to place.
            if (w <= 0) return;
            double t = (DateTime.Now - _t0).TotalSeconds;
            foreach (var p in _particles)
            {
                // Particles rise as y decreases. C# % keeps the sign of the dividend, so negative
                // results are wrapped by adding 1: start 0.1, speed 0.02, t = 10 gives -0.1, which
                // becomes 0.9.
                double yy = (p.Item3 - t * p.Item4) % 1.0;
                if (yy < 0) yy += 1;
                // Horizontal sway is at most ±1% of the width around the particle's base x.
                double x = p.Item2 + Math.Sin(t * 0.5 + p.Item5) * 0.01;
                Canvas.SetLeft(p.Item1, x * w);
                Canvas.SetTop(p.Item1, yy * h);
                // Opacity twinkles between 0.35 and 1.0.
                p.Item1.Opacity = 0.35 + 0.65 * Math.Abs(Math.Sin(t * 0.8 + p.Item5));
            }
        }

        // ---------- slides ----------
        sealed class Slide { public string Icon, Title, Desc, Chip; public Slide(string icon, string title, string desc, string chip) { Icon = icon; Title = title; Desc = desc; Chip = chip; } }

        /// <summary>
        /// The order here sets the order of the dots and chips and the timer's cycle. Icon is a
        /// single character shown in SlideIcon.
        /// </summary>
        static readonly Slide[] Slides = new Slide[]
        {
            new Slide("\uE722", "Face punch at the door",
                "A tablet at the entrance recognizes each employee in a second, even in dim light.", "Face ID"),
            new Slide("\uE716", "Employees and files",
                "Profiles, documents, accounts and salaries, kept separately for every restaurant.", "Staff"),
            new Slide("\uE823", "Shifts and breaks",
                "Start, end and break punches, with lateness and overtime worked out for you.", "Shifts"),
            new Slide("\uE787", "Leave requests",
                "Annual, sick and unpaid leave, with approvals in one place.", "Leaves"),
            new Slide("\uE8A5", "Monthly reports",
                "Clear monthly reports, ready to print, save as PDF or export to Excel.", "Reports"),
            new Slide("\uE774", "Four languages",
                "Arabic, English, French and Turkish, for the team and for the tablet.", "4 languages"),
            new Slide("\uE72E", "Secure by design",
                "Encrypted face data, isolated restaurant accounts and biometric sign-in.", "Security"),
        };

        /// <summary>
        /// Adds one dot and one chip per slide in the same order, so child k of Dots and child k of
        /// Chips both belong to slide k; ShowSlide depends on this.
        /// </summary>
        void BuildDots()
        {
            for (int i = 0; i < Slides.Length; i++)
            {
                // A C# for loop shares one variable across iterations, so without this copy every
                // handler would see the final value of i.
                int idx = i;
                var dot = new Border
                {
                    Height = 6, Width = 6, CornerRadius = new CornerRadius(3), Margin = new Thickness(0, 0, 6, 0),
                    Cursor = Cursors.Hand, Background = new SolidColorBrush(Color.FromRgb(42, 60, 90))
                };
                // Stop followed by Start resets the interval, so the automatic advance waits a
                // full period after a click.
                dot.MouseLeftButtonDown += (_, __) => { ShowSlide(idx, true); _slideTimer.Stop(); _slideTimer.Start(); };
                Dots.Children.Add(dot);

                var chip = new Border
                {
                    CornerRadius = new CornerRadius(13), Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(3),
                    BorderThickness = new Thickness(1), BorderBrush = (Brush)FindResource("Line"),
                    Background = new SolidColorBrush(Color.FromArgb(153, 12, 22, 40)),
                    Child = new TextBlock { Text = Slides[i].Chip, FontSize = 11.5, Foreground = (Brush)FindResource("Muted") },
                    Cursor = Cursors.Hand
                };
                chip.MouseLeftButtonDown += (_, __) => { ShowSlide(idx, true); _slideTimer.Stop(); _slideTimer.Start(); };
                Chips.Children.Add(chip);
            }
        }

        /// <summary>
        /// Current slide index; the timer tick reads it to pick the next slide.
        /// </summary>
        int _slide = 0;

        /// <summary>
        /// Indicator states change at once. The text changes either at once or in the middle of a
        /// fade, depending on animate.
        /// </summary>
        void ShowSlide(int i, bool animate)
        {
            _slide = i;
            var s = Slides[i];
            for (int k = 0; k < Dots.Children.Count; k++)
            {
                var b = (Border)Dots.Children[k];
                bool on = k == i;
                // No From value is given, so the width animates from its current value: the active
                // dot widens to 22 and the others shrink to 6.
                b.BeginAnimation(WidthProperty, new DoubleAnimation(on ? 22 : 6, TimeSpan.FromMilliseconds(250)));
                b.Background = on ? (Brush)FindResource("PrimaryGrad") : new SolidColorBrush(Color.FromRgb(42, 60, 90));
                var cb = (Border)Chips.Children[k];
                cb.BorderBrush = on ? (Brush)FindResource("Blue2Brush") : (Brush)FindResource("Line");
                ((TextBlock)cb.Child).Foreground = on ? Brushes.White : (Brush)FindResource("Muted");
            }

            // The constructor uses this path, so the first slide appears without a fade.
            if (!animate)
            {
                SlideIcon.Text = s.Icon; SlideTitle.Text = s.Title; SlideDesc.Text = s.Desc;
                return;
            }
            // The text is swapped only after the icon has faded out, so the change is not seen.
            // The title and description fades use the same 180 ms, so they are also at 0 when
            // Completed fires.
            var fadeOut = new DoubleAnimation(0, TimeSpan.FromMilliseconds(180));
            fadeOut.Completed += (_, __) =>
            {
                SlideIcon.Text = s.Icon; SlideTitle.Text = s.Title; SlideDesc.Text = s.Desc;
                // BackEase with amplitude 0.4 overshoots slightly past full size before settling,
                // which gives a spring effect.
                var spring = new BackEase { Amplitude = 0.4, EasingMode = EasingMode.EaseOut };
                SlideIcon.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(320)));
                IconScale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(0.6, 1, TimeSpan.FromMilliseconds(420)) { EasingFunction = spring });
                IconScale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(0.6, 1, TimeSpan.FromMilliseconds(420)) { EasingFunction = spring });
                SlideTitle.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300)));
                SlideDesc.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(380)));
            };
            SlideIcon.BeginAnimation(OpacityProperty, fadeOut);
            SlideTitle.BeginAnimation(OpacityProperty, new DoubleAnimation(0, TimeSpan.FromMilliseconds(180)));
            SlideDesc.BeginAnimation(OpacityProperty, new DoubleAnimation(0, TimeSpan.FromMilliseconds(180)));
        }

        /// <summary>
        /// Scripted tour for screenshots. It drives the UI through the normal handlers, fills the
        /// progress panel with sample text instead of installing, and uses fixed delays so
        /// animations settle before each capture. Any exception is written to error.txt, and the
        /// application shuts down in every case.
        /// </summary>
        async Task SnapAll()
        {
            try
            {
                await Task.Delay(2200); Snap("1-welcome");
                Start_Click(null, null); await Task.Delay(1800); Snap("2-location");
                ShowSlide(4, true); await Task.Delay(900); Snap("3-slide");
                License_Click(null, null); await Task.Delay(500); Snap("4-license");
                // The license modal is hidden again so it does not cover the later captures.
                LicenseModal.Visibility = Visibility.Collapsed;
                ShowStep(2); await Task.Delay(400);
                StatusText.Text = "Copying files...";
                FileText.Text = "PresentationFramework.dll";
                BytesText.Text = "98 MB / 152 MB";
                SetPercent(64);
                await Task.Delay(700); Snap("5-installing");
                // Gives the done screen a path to display, since no install ran.
                _installedFolder = Installer.DefaultFolder;
                ShowDone();
                await Task.Delay(1500); Snap("6-done");
            }
            catch (Exception ex) { File.WriteAllText(Path.Combine(App.SnapDir, "error.txt"), ex.ToString()); }
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Renders the window content at physical pixel size: 900 DIP wide at 150% scaling becomes
        /// a 1350 px bitmap. The folder is created if needed, and File.Create overwrites an
        /// existing file with the same name.
        /// </summary>
        void Snap(string name)
        {
            var el = (FrameworkElement)Content;
            var dpi = VisualTreeHelper.GetDpi(this);
            var rtb = new RenderTargetBitmap(
                (int)(el.ActualWidth * dpi.DpiScaleX), (int)(el.ActualHeight * dpi.DpiScaleY),
                dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Pbgra32);
            rtb.Render(el);
            var enc = new PngBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(rtb));
            Directory.CreateDirectory(App.SnapDir);
            using (var fs = File.Create(Path.Combine(App.SnapDir, name + ".png"))) enc.Save(fs);
        }

        // ---------- flow ----------
        void Start_Click(object sender, RoutedEventArgs e)
        {
            // The welcome panel fades out over 260 ms. Only when that finishes is it collapsed and
            // the flow panel shown, sliding up 18 px, and the slide timer starts. The dimming, the
            // blur and ShowStep(1) start at once, so step 1 is ready when the flow appears.
            var fadeOut = new DoubleAnimation(0, TimeSpan.FromMilliseconds(260));
            fadeOut.Completed += (_, __) =>
            {
                Welcome.Visibility = Visibility.Collapsed;
                Flow.Visibility = Visibility.Visible;
                Flow.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(420)));
                var slide = new TranslateTransform(0, 18);
                Flow.RenderTransform = slide;
                slide.BeginAnimation(TranslateTransform.YProperty,
                    new DoubleAnimation(18, 0, TimeSpan.FromMilliseconds(460)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
                _slideTimer.Start();
            };
            Welcome.BeginAnimation(OpacityProperty, fadeOut);
            FlowDim.BeginAnimation(OpacityProperty, new DoubleAnimation(1, TimeSpan.FromMilliseconds(600)));
            HeroBlur.BeginAnimation(BlurEffect.RadiusProperty, new DoubleAnimation(8, TimeSpan.FromMilliseconds(600)));
            ShowStep(1);
        }

        /// <summary>
        /// Reverses Start_Click without waiting for a fade. Stopping the timer keeps the slides
        /// from advancing while the welcome screen is shown.
        /// </summary>
        void Back_Click(object sender, RoutedEventArgs e)
        {
            _slideTimer.Stop();
            Flow.Visibility = Visibility.Collapsed;
            Welcome.Visibility = Visibility.Visible;
            Welcome.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(380)));
            FlowDim.BeginAnimation(OpacityProperty, new DoubleAnimation(0, TimeSpan.FromMilliseconds(500)));
            HeroBlur.BeginAnimation(BlurEffect.RadiusProperty, new DoubleAnimation(0, TimeSpan.FromMilliseconds(500)));
        }

        /// <summary>
        /// n is 1-based: 1 is the folder step, 2 progress, 3 done. Any other value collapses all
        /// three panels.
        /// </summary>
        void ShowStep(int n)
        {
            FrameworkElement[] panels = { StepPath, StepProgress, StepDone };
            for (int i = 0; i < panels.Length; i++)
            {
                bool on = i == n - 1;
                panels[i].Visibility = on ? Visibility.Visible : Visibility.Collapsed;
                if (on)
                {
                    panels[i].BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300)));
                    var tr = new TranslateTransform(14, 0);
                    panels[i].RenderTransform = tr;
                    tr.BeginAnimation(TranslateTransform.XProperty,
                        new DoubleAnimation(14, 0, TimeSpan.FromMilliseconds(340)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
                }
            }
            var pills = new[] { Pill1, Pill2, Pill3 };
            for (int i = 0; i < pills.Length; i++)
            {
                // 2 means a finished step, 1 the current step, 0 an upcoming step. For n = 2, pill
                // 1 shows a check mark, pill 2 is highlighted and pill 3 is dimmed.
                int state = i + 1 < n ? 2 : i + 1 == n ? 1 : 0;
                // Each pill must hold a Border with a TextBlock child at index 0 and a label
                // TextBlock at index 1; otherwise these casts throw.
                var box = (Border)pills[i].Children[0];
                var label = (TextBlock)pills[i].Children[1];
                var num = (TextBlock)box.Child;
                box.Background = state == 2 ? new SolidColorBrush(Color.FromArgb(51, 62, 224, 162)) : state == 1 ? (Brush)FindResource("PrimaryGrad") : Brushes.Transparent;
                box.BorderBrush = state == 2 ? (Brush)FindResource("Ok") : state == 1 ? (Brush)FindResource("Blue2Brush") : (Brush)FindResource("Dim");
                num.Text = state == 2 ? "✓" : (i + 1).ToString();
                num.Foreground = state == 2 ? (Brush)FindResource("Ok") : state == 1 ? Brushes.White : (Brush)FindResource("Dim");
                label.Foreground = state == 0 ? (Brush)FindResource("Dim") : (Brush)FindResource("Ink");
            }
        }

        void Path_Changed(object sender, TextChangedEventArgs e) { UpdateSpace(); }

        /// <summary>
        /// Resolves the typed path to its drive, shows the required and free space, and enables
        /// Install only when the drive has room. Any failure disables Install.
        /// </summary>
        void UpdateSpace()
        {
            // Returns early when the element does not exist yet, so nothing is shown.
            if (SpaceText == null) return;
            PathError.Visibility = Visibility.Collapsed;
            try
            {
                // Relative paths resolve against the current directory. A malformed path throws
                // here and lands in the catch block.
                string full = Path.GetFullPath(PathBox.Text.Trim());
                var di = new DriveInfo(Path.GetPathRoot(full));
                long free = di.AvailableFreeSpace;
                SpaceText.Text = (_needBytes > 0 ? Mb(_needBytes) + " required · " : "") + Gb(free) + " free";
                // Requires a margin of 50 MB (52428800 = 50 × 1048576) above the payload: a 152 MB
                // payload needs more than 202 MB free. An unknown payload size (0) always allows
                // the install.
                InstallBtn.IsEnabled = _needBytes == 0 || free > _needBytes + 52428800;
                if (!InstallBtn.IsEnabled) ShowPathError("There is not enough free space on this drive.");
            }
            catch
            {
                SpaceText.Text = "";
                InstallBtn.IsEnabled = false;
                // An empty box disables Install without showing an error message.
                if (PathBox.Text.Trim().Length > 0) ShowPathError("This folder path is not valid.");
            }
        }

        void ShowPathError(string msg) { PathError.Text = msg; PathError.Visibility = Visibility.Visible; }

        /// <summary>
        /// Always rounds up, so 1 byte shows as 1 MB and 1.2 MB shows as 2 MB.
        /// </summary>
        static string Mb(long b) { return Math.Ceiling(b / 1048576.0) + " MB"; }
        /// <summary>
        /// Below 1 GiB it falls back to MB; otherwise it rounds to the nearest GB, so 1.6 GiB shows
        /// as 2 GB.
        /// </summary>
        static string Gb(long b) { return b < 1073741824L ? Mb(b) : Math.Round(b / 1073741824.0) + " GB"; }

        /// <summary>
        /// Starts the WinForms folder dialog at the typed folder if it exists, and otherwise at
        /// Program Files. Errors while choosing the start folder are ignored, and the chosen path
        /// is normalized before it is shown.
        /// </summary>
        void Browse_Click(object sender, RoutedEventArgs e)
        {
            using (var dlg = new WF.FolderBrowserDialog())
            {
                dlg.Description = "Choose where to install Dortania Attendance";
                dlg.ShowNewFolderButton = true;
                try
                {
                    dlg.SelectedPath = Directory.Exists(PathBox.Text) ? PathBox.Text
                        : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                }
                catch { }
                if (dlg.ShowDialog() == WF.DialogResult.OK) PathBox.Text = Installer.NormalizeFolder(dlg.SelectedPath);
            }
        }

        /// <summary>
        /// PathError is shared by the license, path and space messages, so changing the checkbox
        /// clears any of them.
        /// </summary>
        void Agree_Changed(object sender, RoutedEventArgs e) { PathError.Visibility = Visibility.Collapsed; }

        /// <summary>
        /// Validates the inputs, switches to step 2, runs the install on a worker thread, and then
        /// shows the done screen, closes on cancellation, or shows the error with a retry option.
        /// </summary>
        async void Install_Click(object sender, RoutedEventArgs e)
        {
            if (!App.UpdateMode && App.SnapDir == null && !AgreeBox.IsChecked.GetValueOrDefault())
            {
                ShowPathError("Please read and accept the license agreement to continue.");
                return;
            }
            string folder;
            // A path that fails normalization stops the install before any screen changes.
            try { folder = Installer.NormalizeFolder(PathBox.Text); }
            catch { ShowPathError("This folder path is not valid."); return; }
            PathBox.Text = folder;

            ShowStep(2);
            _installing = true;
            RetryBtn.Visibility = Visibility.Collapsed;
            ProgressError.Visibility = Visibility.Collapsed;
            SetPercent(0);
            // A fresh token for each attempt, so a retry is not affected by an earlier
            // cancellation.
            _cts = new CancellationTokenSource();
            bool desktop = OptDesktop.IsChecked.GetValueOrDefault();
            bool start = OptStart.IsChecked.GetValueOrDefault();
            // In update mode the shortcut choices are taken from whether shortcuts already exist
            // on the all-users desktop and in the all-users Start menu programs folder, not from
            // the checkboxes.
            if (App.UpdateMode)
            {
                desktop = File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "Dortania Attendance.lnk"));
                start = File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "Dortania Attendance.lnk"));
            }
            // Captured by the progress callback. It limits UI updates to one every 40 ms, but 100%
            // always passes, so the final state is always shown.
            DateTime last = DateTime.MinValue;
            try
            {
                await Task.Run(() => Installer.Install(folder, desktop, start, p =>
                {
                    var now = DateTime.Now;
                    if ((now - last).TotalMilliseconds < 40 && p.Percent < 100) return;
                    last = now;
                    // The values are copied into locals now, so the queued UI action does not
                    // depend on reading p later.
                    double pct = p.Percent; string status = p.Status; string file = p.File;
                    long done = p.Done; long total = p.Total;
                    // BeginInvoke queues the update without blocking the worker thread.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SetPercent(pct);
                        StatusText.Text = status;
                        FileText.Text = file ?? "";
                        BytesText.Text = total > 0 ? Mb(done) + " / " + Mb(total) : "";
                    }));
                }, _cts.Token));
                // The short pause lets the bar show 100% before the done screen replaces it.
                _installedFolder = folder;
                await Task.Delay(350);
                ShowDone();
            }
            catch (OperationCanceledException) { Close(); }
            catch (Exception ex)
            {
                // Any other failure is logged and shown. The retry button leads back to step 1
                // through RetryBack_Click.
                Installer.Log("install failed: " + ex);
                StatusText.Text = "Installation stopped";
                ProgressError.Text = Friendly(ex);
                ProgressError.Visibility = Visibility.Visible;
                RetryBtn.Visibility = Visibility.Visible;
            }
            finally { _installing = false; }
        }

        /// <summary>
        /// UnauthorizedAccessException and IOException, including its subclasses, get an added
        /// hint; any other exception shows only its message.
        /// </summary>
        static string Friendly(Exception ex)
        {
            if (ex is UnauthorizedAccessException)
                return "Windows did not allow writing to this folder. Choose another folder or run setup as administrator.";
            if (ex is IOException)
                return "A file is in use. Close Dortania Attendance and try again.\n" + ex.Message;
            return ex.Message;
        }

        /// <summary>
        /// Clamps the value to 0 to 100. The label floors it, so 63.9 shows 63%. The fill width
        /// scales with Track: a 400 px track at 64% gives 256 px. Before layout, ActualWidth is 0
        /// and the fill stays empty.
        /// </summary>
        void SetPercent(double pct)
        {
            pct = Math.Max(0, Math.Min(100, pct));
            PercentText.Text = Math.Floor(pct) + "%";
            double target = Track.ActualWidth * pct / 100.0;
            FillHost.BeginAnimation(WidthProperty, new DoubleAnimation(target, TimeSpan.FromMilliseconds(160)));
        }

        /// <summary>
        /// Goes back to the folder step without clearing the progress panel; Install_Click resets
        /// it on the next attempt.
        /// </summary>
        void RetryBack_Click(object sender, RoutedEventArgs e) { ShowStep(1); }

        // ---------- done ----------
        void ShowDone()
        {
            // Stops the slide carousel and draws the circle first. The check mark starts at 450 ms
            // and the glow at 500 ms. In update mode the app launches on its own after 1.6 s.
            ShowStep(3);
            DonePath.Text = _installedFolder;
            _slideTimer.Stop();
            AnimateStroke(CheckCircle, 230, 0, 600);
            AnimateStroke(CheckMark, 60, 450, 380);
            CheckGlow.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(500)) { BeginTime = TimeSpan.FromMilliseconds(500) });
            if (App.UpdateMode)
            {
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1.6) };
                // The timer stops itself so it fires only once.
                timer.Tick += (_, __) => { timer.Stop(); Launch_Click(null, null); };
                timer.Start();
            }
        }

        /// <summary>
        /// Draws a stroke by animating the dash offset. Dash lengths are in units of stroke
        /// thickness, so the path length is divided by t: 230 with thickness 5 gives 46. One dash
        /// and one gap of the full length start offset by the whole length, which hides the stroke,
        /// and moving the offset to 0 reveals it.
        /// </summary>
        static void AnimateStroke(Shape s, double length, int delayMs, int durMs)
        {
            double t = s.StrokeThickness;
            s.StrokeDashArray = new DoubleCollection { length / t, length / t };
            s.StrokeDashOffset = length / t;
            s.BeginAnimation(Shape.StrokeDashOffsetProperty, new DoubleAnimation(length / t, 0, TimeSpan.FromMilliseconds(durMs))
            { BeginTime = TimeSpan.FromMilliseconds(delayMs), EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
        }

        /// <summary>
        /// Launches the app only when a folder was recorded; the window closes either way.
        /// </summary>
        void Launch_Click(object sender, RoutedEventArgs e)
        {
            if (_installedFolder != null) Installer.LaunchApp(_installedFolder);
            Close();
        }

        void Site_Click(object sender, RoutedEventArgs e) { Installer.Open("https://vendor.example"); }
        void Privacy_Click(object sender, RoutedEventArgs e) { Installer.Open("https://vendor.example/privacy"); }

        /// <summary>
        /// The modal fades in over 200 ms. It closes through the close button or a click on the
        /// backdrop.
        /// </summary>
        void License_Click(object sender, RoutedEventArgs e)
        {
            LicenseModal.Visibility = Visibility.Visible;
            LicenseModal.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(200)));
        }
        void LicenseClose_Click(object sender, RoutedEventArgs e) { LicenseModal.Visibility = Visibility.Collapsed; }
        void Modal_Backdrop(object sender, MouseButtonEventArgs e) { LicenseModal.Visibility = Visibility.Collapsed; }
        /// <summary>
        /// Marks the click handled so a click inside the card does not bubble up to the backdrop
        /// handler and close the modal.
        /// </summary>
        void Modal_Card(object sender, MouseButtonEventArgs e) { e.Handled = true; }

        /// <summary>
        /// DragMove throws if the button is no longer pressed; that exception is ignored.
        /// </summary>
        void Title_Drag(object sender, MouseButtonEventArgs e) { if (e.ChangedButton == MouseButton.Left) try { DragMove(); } catch { } }
        void Min_Click(object sender, RoutedEventArgs e) { WindowState = WindowState.Minimized; }
        /// <summary>
        /// During an install, confirming only cancels the token. The window closes later, when
        /// Install_Click catches the OperationCanceledException. Declining leaves the install
        /// running.
        /// </summary>
        void Close_Click(object sender, RoutedEventArgs e)
        {
            if (_installing)
            {
                if (MessageBox.Show(this, "Stop installing Dortania Attendance?", "MitaRa",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
                _cts?.Cancel();
                return;
            }
            Close();
        }

        /// <summary>
        /// CompositionTarget.Rendering is a static event, so Tick must be removed or it keeps
        /// running and holds this window after it closes.
        /// </summary>
        protected override void OnClosed(EventArgs e) { CompositionTarget.Rendering -= Tick; base.OnClosed(e); }
    }
}
