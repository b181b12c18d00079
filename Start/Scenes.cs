using System;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The root objects of the two scenes that the game loads by name, as the engine would create
    /// them from the scene files: the components that the code reaches through .instance or Find.
    /// </summary>
    public static class Scenes
    {
        public const float FrameLength = 1f / 60f;

        static readonly Type[] mainMenu =
        {
            typeof(LUI.LUI_Core), typeof(SaveHandler), typeof(UI_Notifications), typeof(UI_MainMenu),
        };

        static readonly Type[] baseScene =
        {
            typeof(LUI.LUI_Core), typeof(CBDebug), typeof(ItemHandler), typeof(AbilityHandler), typeof(AudioHandler),
            typeof(EasyAnimationHandler), typeof(UI_ActionBar), typeof(UI_Minimap), typeof(UI_BottomRightTabs_Equipment),
            typeof(UI_Skills), typeof(UI_BottomRightTab_Quests), typeof(UI_Stats), typeof(UI_Abilities),
        };

        public static void Register()
        {
            EngineHost.RegisterScene("MainMenu", () => Roots(mainMenu));
            EngineHost.RegisterScene("Base", () =>
            {
                Roots(baseScene);
                new GameObject("GameHandler", typeof(GameHandler));
            });
        }

        static void Roots(Type[] types)
        {
            foreach (Type t in types) new GameObject(t.Name, t);
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Application.quitRequested; i++) EngineHost.Step(FrameLength);
        }
    }
}
