using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void Placeholder()
    {
        Scene scene = Scene.Build();
        Engine.RunFrame(1 / 60f);
        Assert.Equal(800, Screen.width);
    }
}
