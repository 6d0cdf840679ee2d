// The first scene (the expansion-file check) and the tools of scenes Main and Gameplay: the notification
// bar, the frame-rate overlay, the scene-loading test and the trees switch.
using BusSimulator.Test;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Registry
    {
        /// <summary>The expansion file that the first scene looks for under the storage folder.</summary>
        public static string ExpansionFile(string storage) =>
            System.IO.Path.Combine(storage, "Android", "obb", Application.identifier, "main.1." + Application.identifier + ".obb");

        static partial void RegisterRest()
        {
            FirstScene = "Expansion";
            Engine.RegisterScene(FirstScene, BuildExpansion);
        }

        static void BuildExpansion()
        {
            var g = new GameObject("Expansion");
            g.AddComponent<SceneTransitionController>();
            g.AddComponent<ExpansionController>();
            Child<UnityEngine.EventSystems.EventSystem>(null, "EventSystem");
            var ui = new GameObject("ExpansionUI");
            ui.AddComponent<Canvas>();
            BuildPanels(ui.AddComponent<UIController>());
        }

        static partial void AddToolsToMain(GameObject gameController, GameObject titleUi)
        {
            gameController.AddComponent<FPS>();

            var bar = Child(titleUi, "InfoArea");
            var info = bar.AddComponent<InfoAreaController>();
            SetField(info, "targetRect", bar.AddComponent<RectTransform>());
            SetField(info, "startPos", Child(titleUi, "InfoAreaStart", new Vector3(0f, 400f, 0f)).AddComponent<RectTransform>());
            SetField(info, "endPos", Child(titleUi, "InfoAreaEnd", new Vector3(0f, 300f, 0f)).AddComponent<RectTransform>());
            bar.transform.position = new Vector3(0f, 400f, 0f);
            SetField(info, "InfoText", Child<Text>(bar, "Text"));
            var action = MainButton(bar, "Action", null, "OK");
            SetField(info, "actionButton", action);

            // The scene-loading test, as Main holds it: a reloaded Main brings another, which leaves the kept one alone.
            var test = new GameObject("SceneLoadingTest");
            test.AddComponent<Canvas>();
            test.AddComponent<TestSceneLoadingController>().SceneName = Child<Text>(test, "SceneName");
            var load = Child(test, "Main");
            load.AddComponent<TestSceneLoadingBtn>();
            MainButton(load, "Button", null, "Main");
        }

        static partial void AddToolsToGameplay()
        {
            var trees = new GameObject("Trees");
            var tool = trees.AddComponent<TFTest>();
            tool.regularModels = new[] { Child(trees, "Tree"), Child(trees, "Tree2") };
            tool.tfModels = new[] { Child(trees, "TreeAtlas") };
            tool.tfModels[0].AddComponent<TFAtlasRenderer>();
            var testing = trees.AddComponent<SceneTestingTool>();
            testing.Buildings.Add(Child(trees, "Buildings"));
        }
    }
}
