using Xunit;

public class BuildTest
{
    [Fact]
    public void StubsLoad()
    {
        Assert.NotNull(typeof(UnityEngine.Object));
    }
}
