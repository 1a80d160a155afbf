/*
 * Drives the plugin's settings entries through the Host and Engine helpers. The plugin's two
 * entries join the handler's list only once a service locator is placed and a frame runs. The
 * team-colour toggle adds TeamColor parts to three template emitters and removes them again. The
 * intensity slider writes UManager.BloodForce.
 */
using System.Linq;
using Example;
using Landfall.TABS;
using UnityEngine;
using Xunit;
using ZalneRen;

namespace Tests
{
    public class SettingsTests : World
    {
        /// <summary>
        /// decals is left out of this list, so the team-colour checks below never look at it.
        /// </summary>
        static readonly string[] Emitters = { "midsplat", "tinysplats", "bigsplats" };

        GlobalSettingsHandler Settings => content.Services.GetComponent<GlobalSettingsHandler>();

        /// <summary>
        /// Placing the locator and then running one frame is the order the entries need before
        /// Host.Entry can find them.
        /// </summary>
        void OpenMenu()
        {
            Host.PlaceServiceLocator(content);
            Engine.RunFrame(0.02f);
        }

        GameObject Emitter(string name) => Template.transform.FindChildRecursive(name).gameObject;

        [Fact]
        public void EntriesFollowTheGamesOwnOnceAServiceLocatorExists()
        {
            // Two frames without a locator leave only the one entry that is already there,
            // "Physics Fix" by the list below.
            Engine.RunFrame(0.02f);
            Engine.RunFrame(0.02f);
            Assert.Single(Settings.BugsSettings);

            OpenMenu();
            // After this extra frame the list holds the existing entry first, followed by the
            // plugin's two.
            Engine.RunFrame(0.02f);
            Assert.Equal(new[] { "Physics Fix", "Blood Team Color", "Blood Intensity" }, Settings.BugsSettings.Select(entry => entry.settingName));
        }

        [Fact]
        public void EnableAddsTeamColourOnceAndDisableRestoresTheBuiltMaterials()
        {
            // The materials are captured before enabling, so the last assert can show that
            // disabling hands back these same objects.
            Material[] built = Emitters.Select(name => Emitter(name).GetComponent<Renderer>().material).ToArray();
            OpenMenu();
            Host.Entry("Blood Team Color").ChangeValue(1);
            // Enabling twice must still leave a single TeamColor and a single SetTeamColorOnStart
            // under each emitter.
            Host.Entry("Blood Team Color").ChangeValue(1);
            foreach (string name in Emitters)
            {
                TeamColor team = Assert.Single(Emitter(name).GetComponentsInChildren<TeamColor>());
                Assert.Same(plugin.midred, team.redMaterial);
                Assert.Same(plugin.midblue, team.blueMaterial);
                Assert.Single(Emitter(name).GetComponentsInChildren<SetTeamColorOnStart>());
            }

            Host.Entry("Blood Team Color").ChangeValue(0);
            foreach (string name in Emitters)
            {
                Assert.Null(Emitter(name).GetComponent<TeamColor>());
                Assert.Null(Emitter(name).GetComponent<SetTeamColorOnStart>());
            }
            Assert.Equal(built, Emitters.Select(name => Emitter(name).GetComponent<Renderer>().material));
        }

        [Fact]
        public void SliderSetsBloodForce()
        {
            OpenMenu();
            Host.Entry("Blood Intensity").ChangeSliderValue(7f);
            Assert.Equal(7f, UManager.BloodForce);
        }
    }
}
