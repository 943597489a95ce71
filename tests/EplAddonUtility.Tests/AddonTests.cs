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

        addon.Name = string.Empty;
        Assert.Equal(string.Empty, addon.Preview);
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
    }
}
