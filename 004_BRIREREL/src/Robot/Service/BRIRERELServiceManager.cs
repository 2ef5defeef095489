using BRIREREL.Base.Service;
using BRIREREL.Robot.Advance;
using BRIREREL.Robot.Service;
using BRIREREL.Robot.Service.Internal;

/// <summary>
/// The app's way to the robot: Init brings the native bridge up and makes the controllers that
/// work over it, UnInitSingleton takes them down again; the instance stays for the handlers that
/// stop listening as they go, and a later Init makes new controllers. The controllers are null
/// until Init has run. It is in the global namespace because its users import no
/// namespace in common.
/// </summary>
public class BRIRERELServiceManager : BRIREREL.Foundations.Singleton<BRIRERELServiceManager>
{
    public BRIRERELCommandController Command { get; private set; }

    public BRIRERELConnectionController Connection { get; private set; }

    public BRIRERELVideoController Video { get; private set; }

    public BRIRERELFirmwareUpgradeController FirmwareUpgrade { get; private set; }

    public void Init()
    {
        BRIRERELUnityBridge.Instance().Init();
        var command = new BRIRERELCommandController();
        command.Init();
        Video = new BRIRERELVideoController();
        Video.Init();
        FirmwareUpgrade = new BRIRERELFirmwareUpgradeController();
        FirmwareUpgrade.Init();
        Command = command;
        // The connection controller starts listening on the link through the command controller,
        // so it comes last.
        Connection = new BRIRERELConnectionController();
        Connection.Init(BRIRERELNetworkManager.DefaultManager());
    }

    public void UnInitSingleton()
    {
        if (Command != null)
        {
            Connection.UnInit();
            FirmwareUpgrade.UnInit();
            Video.UnInit();
            Command.UnInit();
            BRIRERELUnityBridge.Instance().UnInit();
        }
    }
}
