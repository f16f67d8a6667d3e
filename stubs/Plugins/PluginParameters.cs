// Stand-in for the maker's plugin system (PluginParameters): the build's settings, fixed to the Windows Store
// build (the program runs as that build, whose platform plugin is 001_WinPlugin), not a debug build. Not the
// maker's code; written from the callers.
public class PluginParameters
{
    public static PluginParameters pluginParameters = new PluginParameters();

    public PluginConstants.StoreNames usedStoreName = PluginConstants.StoreNames.WindowsStore;
    public bool isDebugBuild = false;
}
