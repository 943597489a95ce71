using System.Collections.Generic;
using System.IO;
using Xunit;

public class AddonTests
{
    [Fact]
    public void PreviewIsBuiltFromPathAndNameWithOneSeparator()
    {
        Addon addon = new Addon() { Name = "MyAddon" };
        Assert.Equal(string.Empty, addon.Preview);

        addon.Path = @"C:\Addons";
        Assert.Equal(@"C:\Addons\MyAddon\CFG\", addon.Preview);

        addon.Path = @"C:\Addons\";
        Assert.Equal(@"C:\Addons\MyAddon\CFG\", addon.Preview);

        // The bound preview box refreshes only when a name edit raises "Preview".
        List<string> raised = new List<string>();
        addon.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
        addon.Name = string.Empty;
        Assert.Equal(string.Empty, addon.Preview);
        Assert.Contains("Preview", raised);
    }

    [Fact]
    public void PathExistsFollowsThePathSetter()
    {
        string existing = Path.GetTempPath();
        Addon addon = new Addon();

        addon.Path = existing;
        Assert.True(addon.PathExists);

        addon.Path = Path.Combine(existing, Path.GetRandomFileName());
        Assert.False(addon.PathExists);

        // The start and New set an empty path: it counts as missing instead of throwing.
        addon.Path = existing;
        addon.Path = string.Empty;
        Assert.False(addon.PathExists);
        addon.Path = existing;
        addon.Path = null;
        Assert.False(addon.PathExists);
    }
}
