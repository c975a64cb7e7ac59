/*
 * Feeds an OpenTabletDriver pen into the engine's input system as an absolute cursor with clicks.
 * The constructor builds the driver through its service collection and subscribes to tablet,
 * device and graphics-reset events. Each of these, and the background detection started by
 * Initialize, re-picks the first tablet and maps its input area onto the current viewport. The
 * AbsoluteTabletMode is handed this object, so the driver's output pipeline calls SetPosition and
 * SetPressure, while raw reports only supply pen buttons.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using GeckoEngine.Input.Drivers.Tablet;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using OpenTabletDriver;
using OpenTabletDriver.Devices;
using OpenTabletDriver.Plugin;
using OpenTabletDriver.Plugin.Devices;
using OpenTabletDriver.Plugin.Output;
using OpenTabletDriver.Plugin.Platform.Pointer;
using OpenTabletDriver.Plugin.Tablet;
using OpenTabletDriver.Plugin.Timing;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using XnaButtonState = Microsoft.Xna.Framework.Input.ButtonState;

namespace GeckoEngine.Input.Drivers.Tablet;

public class OpenTabletDriverDriver : InputDriver, IAbsolutePointer, IPressureHandler
{
    private readonly GeckoGame _game;
    private readonly Driver _driver;
    
    private InputDeviceTree _device;
    private AbsoluteTabletMode _outputMode;
    
    private Vector2 _pos;
    private float _tipPressure;
    
    private bool _firstButtonPressed;
    private bool _secondButtonPressed;
    
    /// <summary>
    /// Assigning a configuration remaps the area at once. During construction this does nothing,
    /// because no tablet has been picked yet and the digitizer is null.
    /// </summary>
    public TabletConfiguration Config
    {
        private get;
        set
        {
            field = value;
            UpdateTabletArea();
        }
    }

    public override InputType Type => InputType.Cursor | InputType.Click;
    /// <summary>
    /// True only while a tablet is picked and SetPosition was called within the last 50 ms.
    /// </summary>
    public override bool IsActive => _device is not null && _stopwatch.ElapsedMilliseconds < 50;
    public override sbyte Priority => 1;

    public string TabletName => _device?.Properties.Name;
    public DigitizerSpecifications TabletDigitizer => _device?.Properties.Specifications.Digitizer;
    
    public Area InputArea => _outputMode?.Input;
    public Area OutputArea => _outputMode?.Output;
    
    public OpenTabletDriverDriver(GeckoGame game, TabletConfiguration config)
    {
        _game = game;
        Config = config;

        ServiceCollection services = new DriverServiceCollection();
        services.AddTransient<Driver>();
        ServiceProvider provider = services.BuildServiceProvider();
        
        _driver = provider.GetRequiredService<Driver>();
        _driver.TabletsChanged += DriverOnTabletsChanged;
        _driver.CompositeDeviceHub.DevicesChanged += CompositeDeviceHubOnDevicesChanged;

        // The output area follows the viewport bounds, so it is rebuilt when the graphics device
        // resets.
        _game.GraphicsDevice.DeviceReset += GraphicsDeviceOnDeviceReset;
    }

    private void DriverOnTabletsChanged(object sender, System.Collections.Generic.IEnumerable<TabletReference> e)
    {
        UpdateActiveTablet();
        UpdateTabletArea();
    }

    private void CompositeDeviceHubOnDevicesChanged(object sender, DevicesChangedEventArgs devicesChangedEventArgs)
    {
        // Only a change that adds or removes devices triggers a fresh detection.
        if (devicesChangedEventArgs.Additions.Any() || devicesChangedEventArgs.Removals.Any())
        {
            DetectTablets();
            UpdateActiveTablet();
            UpdateTabletArea();
        }
    }

    private void GraphicsDeviceOnDeviceReset(object sender, System.EventArgs e)
    {
        UpdateTabletArea();
    }

    public override bool Initialize()
    {
        // Detection runs on a thread-pool thread, so Initialize returns true at once, before any
        // tablet is known.
        Task.Run(() =>
        {
            DetectTablets();
            UpdateActiveTablet();
            UpdateTabletArea();
        });
        return true;
    }

    private void DetectTablets()
    {
        _game.Logger.LogInfo(GeckoCategory.Input, "Detecting tablets...");
        _driver.Detect();
    }
    
    private void UpdateActiveTablet()
    {
        // Only the first detected device is used. With none, the device and output mode are
        // cleared, so IsActive turns false and area updates are skipped.
        InputDeviceTree device = _driver.InputDevices.FirstOrDefault();

        if (device is null)
        {
            _device = null;
            _outputMode = null;
            _game.Logger.LogInfo(GeckoCategory.Input, "No tablets found.");
            return;
        }

        _game.Logger.LogInfo(GeckoCategory.Input, $"Found tablet '{device.Properties.Name}'.");

        _device = device;
        // A fresh output mode is built on each pick and given this object as its pointer and
        // pressure handler. It is then bound to a reference to the chosen tablet.
        _outputMode = new AbsoluteTabletMode(this);
        device.OutputMode = _outputMode;
        _device.OutputMode.Tablet = device.CreateReference();

        foreach (InputDevice inputDevice in device.InputDevices)
        {
            // Detection runs this again for the same devices, so earlier handlers are taken off
            // first.
            inputDevice.Report -= OnDeviceReport;
            inputDevice.Report += OnDeviceReport;
            inputDevice.ConnectionStateChanged -= OnDeviceConnectionStateChanged;
            inputDevice.ConnectionStateChanged += OnDeviceConnectionStateChanged;
        }
    }

    private void OnDeviceConnectionStateChanged(object sender, bool connected)
    {
        InputDevice device = (InputDevice) sender;
        
        // On disconnect the handlers are detached. A later detection attaches them again through
        // UpdateActiveTablet.
        if (connected) return;
        
        device.Report -= OnDeviceReport;
        device.ConnectionStateChanged -= OnDeviceConnectionStateChanged;
    }
    
    private void UpdateTabletArea()
    {
        DigitizerSpecifications digitizer = TabletDigitizer;
        if (digitizer is null || _outputMode is null) return;
        
        Rectangle viewport = _game.GraphicsDevice.Viewport.Bounds;
        
        // Without a configured input area, the whole digitizer is used, centred on its midpoint
        // with no rotation. The output always spans the full viewport.
        _outputMode.Input = Config.InputArea ?? new Area(
            digitizer.Width, digitizer.Height,
            new Vector2(digitizer.Width / 2f, digitizer.Height / 2f),
            0
        );
        
        _outputMode.Output = new Area(
            viewport.Width, viewport.Height,
            new Vector2(viewport.Width / 2f, viewport.Height / 2f),
            0
        );
        
        _game.Logger.LogInfo(GeckoCategory.Input, $"Mapped area of tablet from {_outputMode.Input}->{_outputMode.Output}");
    }

    /// <summary>
    /// Gets the absolute position of the cursor on the screen.
    /// </summary>
    public override Vector2 CursorPosition
    {
        get
        {
            // Reading the position also moves the system mouse there, truncated to whole pixels.
            Mouse.SetPosition((int) _pos.X, (int) _pos.Y);
            return _pos;
        }
    }

    /// <summary>
    /// A tip pressure strictly above the configured threshold counts as a left press. The second
    /// pen button maps to right and the first to middle.
    /// </summary>
    public override MouseButtonState ButtonState => new()
    {
        Left = _tipPressure > Config.TipPressure ? XnaButtonState.Pressed : XnaButtonState.Released,
        Right = _secondButtonPressed ? XnaButtonState.Pressed : XnaButtonState.Released,
        Middle = _firstButtonPressed ? XnaButtonState.Pressed : XnaButtonState.Released,
    };

    public void SetPosition(Vector2 pos)
    {
        _pos = pos;
        // Restarting the stopwatch records when the last position arrived, which IsActive checks.
        _stopwatch.Restart();
    }
    
    public void SetPressure(float percentage)
        => _tipPressure = percentage;
    
    private void OnDeviceReport(object sender, IDeviceReport report) {
        if (report is ITabletReport tabletReport)
            HandleTabletReport(tabletReport);
    }
    
    private void HandleTabletReport(ITabletReport report)
    {
        // Read the state of the pen buttons the tablet reports
        if (report.PenButtons.Length > 0)
            _firstButtonPressed = report.PenButtons[0];
        // When fewer than two buttons are reported, the missing flag keeps its last value.
        if (report.PenButtons.Length > 1)
            _secondButtonPressed = report.PenButtons[1];
    }

    /// <summary>
    /// Stopwatch to track time since last report arrival.
    /// </summary>
    private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
    
    public override void Dispose()
    {
        // Handlers are detached before the driver is disposed, so its tablet and device-hub events
        // no longer call into this object.
        _driver.TabletsChanged -= DriverOnTabletsChanged;
        _driver.CompositeDeviceHub.DevicesChanged -= CompositeDeviceHubOnDevicesChanged;
        _driver.Dispose();
            
        _game.GraphicsDevice.DeviceReset -= GraphicsDeviceOnDeviceReset;
        
        base.Dispose();
        GC.SuppressFinalize(this);
    }
}
