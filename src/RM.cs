/// <summary>
/// RM: Resource Manager
/// For commonly needed components.
/// </summary>
public static class RM
{
    /// <summary>
    /// Each field is a static, process-wide reference that stays null until other code assigns it.
    /// Readers must cope with it being unset.
    /// </summary>
    public static FirstPersonController fpsController;
    public static HUD hud;
    public static FlashlightController flashlight;
    public static TattletailController tattletail;
    public static JumpscareManager jumpscare;
    public static SceneLoader loader;
    public static PlayerActionController playerActionController;
    public static ModelManager modelManager;
    public static MamaManager mamaManager;
    public static PatrolNodeSet patrolNodeSet;
    /// <summary>
    /// Plain int that defaults to 0 until assigned. Nothing here ties it to patrolNodeSet or checks
    /// its range.
    /// </summary>
    public static int patrolNodeSetStartNode;
    public static QuestOrder questOrder;
    public static LightsController lightsController;
    public static RecolorManager recolorManager;
}
