// The expansion-file check, the notification bar, the overlays and test tools.
using System.Linq;
using BusSimulator.Modules;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RestTests
{
    [Fact]
    public void WithoutTheExpansionFileTheDownloadIsAskedAndRefused()
    {
        // The program is started without the expansion file, which brings up the warning popup.
        World.Start(expansionFile: false);
        World.Run("frames 3");
        Assert.Equal("WARNING", GameObject.Find("ExpansionUI/Popup/Title").GetComponent<Text>().text);
        World.Run("click ExpansionUI/Popup/Buttons/OK", "frames 5");
        // Refusing the download leaves the Expansion scene, and no GameController is created.
        Assert.Equal("Expansion", SceneManager.GetActiveScene().name);
        Assert.True(GameController.Instance == null);

        // Storage gone on resume: the file is not counted as there.
        System.IO.Directory.Delete(Host.Settings.StorageFolder, true);
        // Losing and regaining focus checks for the file again. With the storage folder deleted,
        // the file counts as missing and the program stays in the Expansion scene.
        World.Run("focus false", "focus true", "frames 5");
        Assert.Equal("Expansion", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NotificationBarSlidesInRunsItsActionAndSlidesOut()
    {
        World.Start();
        var bar = GameObject.Find("TitleUI/InfoArea");
        bool acted = false;
        EventManager.TriggerEvent(new UIEvent.ShowNotification("Fuel is low", "Refill", () => acted = true));
        World.Run("frames 30");
        Assert.Equal("Fuel is low", bar.transform.Find("Text").GetComponent<Text>().text);
        // The shown bar sits at y 300 and the hidden bar at y 400, both compared to one decimal.
        Assert.Equal(300f, bar.transform.position.y, 1);
        Assert.Equal("Refill", bar.transform.Find("Action/Label").GetComponent<Text>().text);
        World.Run("click TitleUI/InfoArea/Action");
        Assert.True(acted);
        EventManager.TriggerEvent(new UIEvent.HideNotification());
        World.Run("frames 30");
        Assert.Equal(400f, bar.transform.position.y, 1);
        EventManager.TriggerEvent(new UIEvent.ShowNotification("No action"));
        World.Run("frames 2");
        // A notification without an action hides the action button.
        Assert.False(bar.transform.Find("Action").gameObject.activeSelf);
    }

    [Fact]
    public void OverlayShowsAndTheTestToolsSwitchTreesAndLoadScenes()
    {
        World.Start();
        World.Run("frames 100");
        // The frame overlay draws its label with IMGUI. At 50 fps it ends in " ms (50 fps)".
        Assert.Contains(GUI.drawnLabels, l => l.EndsWith(" ms (50 fps)"));
        Assert.Equal("Main", GameObject.Find("SceneLoadingTest/SceneName").GetComponent<Text>().text);
        World.Run("click SceneLoadingTest/Main/Button", "frames 3");
        Assert.Equal("Main", GameObject.Find("SceneLoadingTest/SceneName").GetComponent<Text>().text);
        // Reloading Main through the test tool leaves exactly one loading controller, not a
        // duplicate.
        Assert.Single(Object.FindObjectsOfType<TestSceneLoadingController>());

        World.Run("click TitleScreen/TitleMenu/FreeMode", "click TitleScreen/MapMenu/Content/City_Harbor",
            "click TitleScreen/MapMenu/Content/City_Lakeside", "click TitleScreen/MapMenu/Play", "frames 60");
        // The scene name follows the loaded section, here Harbor.
        Assert.Equal("Harbor", GameObject.Find("SceneLoadingTest/SceneName").GetComponent<Text>().text);
        var trees = Object.FindObjectOfType<TFTest>();
        bool atlas = trees.useTf;
        // This presses the IMGUI button. The tree flag flips, and the first model of each set
        // follows it.
        World.Run("gui Switch trees");
        Assert.Equal(!atlas, trees.useTf);
        Assert.Equal(!atlas, trees.tfModels[0].activeSelf);
        Assert.Equal(atlas, trees.regularModels[0].activeSelf);
    }
}
