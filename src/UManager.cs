/*
 * A BepInEx plugin that, on construction, builds one blood-splat particle prefab, parks it in
 * MC_ItemPool, and attaches spawn components pointing at that prefab to the melee weapons,
 * projectiles and explosions it finds. A coroutine then waits for the game's settings service and
 * appends two entries: a team-colour dropdown that calls BloodColor, and an intensity slider that
 * calls BloodIntensity. BloodColor edits the shared prefab, so it changes splats spawned
 * afterwards, while BloodIntensity writes the static BloodForce that the three spawn effects read
 * on each hit. Constructor order matters: the materials need the pool, and the prefab needs the
 * materials.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using Landfall.TABS;
using Landfall.TABS.WorldEditor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZalneRen
{
    //We give this mod a unique ID, a readable name and a version.
    [BepInPlugin("bloodlust", "BloodlustMC", "1.2.1")]
    //The bulk of your mod will be inside a class like this, it extends BaseUnityPlugin and automatically gets put into the game's plugin list.
    public class UManager : BaseUnityPlugin 
    {
            string comment;
            
            /// <summary>
            /// Template splat shared by every spawn component attached below. BloodColor edits this
            /// instance, so its changes reach only clones made afterwards.
            /// </summary>
            private GameObject SplatObject;
            
            //
            // Services
            //
                private MC_ItemPool ItemPool;
            // Materials
            //
                public Material darkred, midred, brightred, darkblue, midblue, brightblue;
            //
            // Configuration
            //
               public static float BloodForce = 1f;

            public UManager()
            {
                //
                // Services
                //
                    ItemPool = MC_ItemPool._instance;

                //
                // Load Materials
                // 
                    darkred = CreateParticleMaterial("darkred");
                    // ItemPool is assigned above these calls because CreateParticleMaterial
                    // registers each material through it. The materials must exist before
                    // BuildSplatEffectObject reads them.
                    brightred = CreateParticleMaterial("brightred");
                    midred = CreateParticleMaterial("midred");
                    darkblue = CreateParticleMaterial("darkblue");
                    brightblue = CreateParticleMaterial("brightblue");
                    midblue = CreateParticleMaterial("midblue");

                //
                // Build Blood Effect Objects
                //
                    SplatObject = BuildSplatEffectObject();

                //
                // Add to Item Pool
                //
                    ItemPool.AddObject(DatabaseID.NewID(), ref SplatObject);

                //
                // Assigning the effects
                //
                    foreach (GameObject wep in LandfallUnitDatabase.GetDatabase().WeaponList)
                    {
                        //
                        // Melee
                        //
                            if (wep.GetComponent<CollisionWeapon>())
                            {
                                // Adds the melee spawner to the weapon prefab itself, so every
                                // unit later built with it carries the effect. pos is set here and
                                // set again on each hit inside DoEffect.
                                MeleeWeaponSpawn_MC script = wep.AddComponent<MeleeWeaponSpawn_MC>();
                                script.objectToSpawn = SplatObject;
                                script.pos = MeleeWeaponSpawn.Pos.ContactPoint;
                            }
                        //
                        // Ranged
                        //
                            if (wep.GetComponent<RangeWeapon>() && wep.GetComponent<RangeWeapon>().ObjectToSpawn && wep.GetComponent<RangeWeapon>().ObjectToSpawn.GetComponent<MoveTransform>() && !wep.GetComponent<RangeWeapon>().ObjectToSpawn.GetComponent<ProjectileHitSpawn_MC>())
                            {
                                // Projectiles shared by several weapons are skipped once they
                                // carry the component, so each prefab gets only one spawner.
                                ProjectileHitSpawn_MC script = wep.GetComponent<RangeWeapon>().ObjectToSpawn.AddComponent<ProjectileHitSpawn_MC>();
                                // A fresh ObjectToSpawn leaves spawnRotation at its default, which
                                // ProjectileHitSpawn_MC uses to choose the splat's orientation.
                                script.objectToSpawn = new ObjectToSpawn { objectToSpawn = SplatObject };
                            }
                    }
                //
                // All Projectiles
                //
                    foreach (GameObject projectile in (List<GameObject>) typeof(LandfallUnitDatabase).GetField("Projectiles", BindingFlags.NonPublic | BindingFlags.Static).GetValue(LandfallUnitDatabase.GetDatabase()))
                    {
                        // The private static Projectiles list is read by reflection; for a static
                        // field, GetValue ignores the instance argument. The same duplicate check
                        // skips projectiles already handled through their weapons.
                        if (projectile.GetComponent<MoveTransform>() && !projectile.GetComponent<ProjectileHitSpawn_MC>())
                        {
                            ProjectileHitSpawn_MC script = projectile.AddComponent<ProjectileHitSpawn_MC>();
                            script.objectToSpawn = new ObjectToSpawn { objectToSpawn = SplatObject };
                        }
                    }
                //
                // Explosions
                //
                    foreach (Explosion explode in Resources.FindObjectsOfTypeAll(typeof(Explosion)))
                    {
                        // Resources.FindObjectsOfTypeAll also returns loaded prefabs and inactive
                        // objects, not only scene instances, so template explosions get the
                        // component too.
                        ExplosionSpawn_MC script = explode.gameObject.AddComponent<ExplosionSpawn_MC>();
                        script.objectToSpawn = SplatObject;
                    }
                
                //
                // CREATE CONFIGURATION MENU OPTIONS
                //
                StartCoroutine(Settings());

            }

            /// <summary>
            /// Builds a root with three sibling emitters, with arguments in the order given by the
            /// label string above them, plus a decal emitter nested under midsplat. Only midsplat
            /// has collision enabled. The sub-emitter link makes each of its particle collisions
            /// fire the decal emitter with that particle's size, so mid drops leave a mark where
            /// they land. The root is returned without being added to the pool.
            /// </summary>
            GameObject BuildSplatEffectObject()
            {
                GameObject modelEffect = new GameObject("E_BloodSplat");

                comment = "---- MAIN EMITTERS --------";

                comment = "(ref gameObject, material, pSize, pSpeed, duration, rate, inherit, stretchAmt, lifetime, scaleOverLife, enableCollisions)";

                GameObject midsplatEmitter = new GameObject("midsplat");
                midsplatEmitter.transform.SetParent(modelEffect.transform);
                // midsplat is stretched by velocity (stretchAmt 0.02), lives 30 s, does not
                // shrink, and has collision on so its particles drive the decals.
                CreateParticleSystem(ref midsplatEmitter, midred, .13f, 1.3f, .08f, .02f, .4f, .02f, 30f, false, true);
                GameObject tinysplatEmitter = new GameObject("tinysplats");
                tinysplatEmitter.transform.SetParent(modelEffect.transform);
                // tinysplats and bigsplats shrink to zero over life and pass no stretch amount.
                // With collision off, geometry does not stop them before their 4 s and 0.8 s
                // lifetimes end.
                CreateParticleSystem(ref tinysplatEmitter, brightred, .08f, 2f, .1f, 1f, .07f, 0f, 4f, true, false);
                GameObject bigsplatEmitter = new GameObject("bigsplats");
                bigsplatEmitter.transform.SetParent(modelEffect.transform);
                CreateParticleSystem(ref bigsplatEmitter, darkred, 0.33f, 0.1f, 0.1f, 0.1f, 0.1f, 0f, 0.8f, true, false);

                comment = "---- DECAL SUB EMITTER --------";
                GameObject decalemitter = new GameObject("decals");
                decalemitter.transform.SetParent(midsplatEmitter.transform);
                // Decal mode replaces the rate with a single burst, so the 10000 rate argument
                // goes unused. Speed 0 gives the decals no launch speed.
                CreateParticleSystem(ref decalemitter, darkred, 1, 0f, 10f, 10000f, 0f, 0f, 30, false, false, true);
                ParticleSystem main = midsplatEmitter.GetComponent<ParticleSystem>();
                ParticleSystem child = decalemitter.GetComponent<ParticleSystem>();

                var m_subEmitter = main.subEmitters;
                m_subEmitter.enabled = true;
                // InheritSize passes the colliding particle's size to the decal. The trailing 1 is
                // the emit probability, so every collision emits.
                m_subEmitter.AddSubEmitter(child, ParticleSystemSubEmitterType.Collision, ParticleSystemSubEmitterProperties.InheritSize, 1);

                return modelEffect;
            }

        /// <summary>
        /// Builds one material per call from the named particle shader and the first loaded texture
        /// named particle-object-splat02, leaving the texture unset when none is loaded.
        /// Unrecognised colour names keep plain red. Each call scans every loaded Texture2D, so six
        /// calls mean six scans.
        /// </summary>
        Material CreateParticleMaterial(string color)
        {

            //
            // Create Material
            //
                Shader standard = Shader.Find("Particles/Standard Surface");
                Material m_material = new Material(standard);

            //
            // Load Texture
            //
                foreach (Texture2D tex in Resources.FindObjectsOfTypeAll(typeof(Texture2D)))
                {
                    if (tex.name == "particle-object-splat02")
                    {
                        m_material.mainTexture = tex;
                        break;
                    }
                }

            //
            // Set Color
            //
            Color m_color = Color.red;
                if (color == "darkred")
                {
                    m_color = new Color(0.53f, 0, 0);
                }
                else if (color == "midred")
                {
                    m_color = new Color(0.8f, 0, 0);
                }
                else if (color == "brightred")
                {
                    m_color = new Color(1.88f, 0, 0);
                }
                else if (color == "darkblue")
                {
                    m_color = new Color(0, 0, 0.53f);
                }
                else if (color == "midblue")
                {
                    m_color = new Color(0, 0, 0.8f);
                }
                else if (color == "brightblue")
                {
                    m_color = new Color(0, 0, 1.88f);
                }
                m_material.color = m_color;
            
            //
            // Transparent
            //
                m_material.SetFloat("_Mode", 2); 
                m_material.EnableKeyword("_ALPHATEST_ON"); 

            //
            // Add to item pool
            //
                ItemPool.AddMaterial(ref m_material);
                
            //
            // Return Material
            //
                return m_material;

        }

            /// <summary>
            /// Adds a ParticleSystem to gameObject and configures it. pSize, pSpeed and rate are
            /// written as multipliers over fixed random ranges. decalmode switches to a
            /// one-particle burst, billboard rendering and no inherited velocity. Module structs
            /// such as main and emission write straight through to ps when their properties are
            /// set, so assigning to these locals configures the system without reassigning them.
            /// </summary>
            void CreateParticleSystem(ref GameObject gameObject, Material material, float pSize, float pSpeed, float duration, float rate, float inherit, float stretchAmt, float lifetime, bool scaleOverLife = false, bool collisionEnabled = false, bool decalmode = false)
            {
                comment = "-----------------------------------------------------------------------";
                comment = "----- CREATE PARTICLE SYSTEM ------------------------------------------";
                comment = "-----------------------------------------------------------------------";

                ParticleSystem ps = gameObject.AddComponent<ParticleSystem>();
                ParticleSystem.MainModule main = ps.main;
                ParticleSystem.EmissionModule emission = ps.emission;            // i.e. Emission properties of particle system. Like the Rate.
                ParticleSystem.ShapeModule shape = ps.shape;                     // Shape of the object emitted. Cone default
                ParticleSystem.CollisionModule collision = ps.collision;        // Collision module
                ParticleSystem.InheritVelocityModule inheritVelocity = ps.inheritVelocity;  // Inheret velocity module
                ParticleSystem.SizeOverLifetimeModule scalemodule = ps.sizeOverLifetime;

                comment = "------------------------------------";
                comment = "----- MAIN SETTINGS ----------------";
                comment = "------------------------------------";

                main.playOnAwake = true;
                // Non-looping with play on awake, each clone emits once for its duration and then
                // stops. That is why the spawners scale duration to change how much a rate-driven
                // emitter puts out.
                main.loop = false;
                main.startSize3D = false;
                // World simulation space leaves emitted particles in place when the parent unit
                // moves.
                main.simulationSpace = ParticleSystemSimulationSpace.World;
                main.simulationSpeed = 1;
                main.duration = duration;
                main.gravityModifier =  new ParticleSystem.MinMaxCurve(0.1f, 0.5f);
                main.startLifetime = new ParticleSystem.MinMaxCurve(lifetime);
                main.startSize = new ParticleSystem.MinMaxCurve(0.001f, 1f);
                main.startSizeMultiplier = pSize;
                main.startSpeed = new ParticleSystem.MinMaxCurve(0.001f, 1f);
                main.startSpeedMultiplier = pSpeed;
                // Emitter velocity comes from the Rigidbody the emitter is attached to. With the
                // Initial inherit mode below, particles take that velocity at birth, scaled by
                // inherit.
                main.emitterVelocityMode = ParticleSystemEmitterVelocityMode.Rigidbody;
                if (decalmode)
                {
                    main.startRotation3D = true;
                    main.startRotationX = -90;
                }

                comment = "------------------------------------";
                comment = "----- EMISSION SETTINGS ------------";
                comment = "------------------------------------";

                emission.enabled = true;
                if (decalmode)
                {
                    //EMISSION BURST          OPTIONS              TIME    COUNT        INTERVAL  PROBABILITY
                    ParticleSystem.Burst burst = new ParticleSystem.Burst(0f, new ParticleSystem.MinMaxCurve(1f), 1, 0.1f);
                    // Bursts once at time 0 with count 1 and one cycle, so the 0.1 interval never
                    // applies.
                    emission.SetBurst(0, burst);
                }
                else
                {
                    emission.rateOverTime = new ParticleSystem.MinMaxCurve(10000f, 100000f);
                    emission.rateOverTimeMultiplier = rate;
                }

                comment = "------------------------------------";
                comment = "----- SHAPE SETTINGS ---------------";
                comment = "------------------------------------";
                shape.enabled = true;
                if (decalmode)
                {
                    shape.alignToDirection = false;
                }
                else
                    shape.alignToDirection = true;
                // A sphere of radius 0.01 emits from almost a single point, in all directions.
                shape.shapeType = ParticleSystemShapeType.Sphere;
                shape.radius = 0.01f;

                comment = "------------------------------------";
                comment = "----- INHERIT VELOCITY SETTINGS ----";
                comment = "------------------------------------";

                if (!decalmode)
                    inheritVelocity.enabled = true;
                // Mode and curve are set even for decals, but the module is switched on only
                // outside decal mode.
                inheritVelocity.mode = ParticleSystemInheritVelocityMode.Initial;
                inheritVelocity.curve = new ParticleSystem.MinMaxCurve(0f, 1f);
                inheritVelocity.curveMultiplier = inherit;

                comment = "------------------------------------";
                comment = "----- SIZE OVER LIFE SETTINGS ------";
                comment = "------------------------------------";

                if (scaleOverLife)
                {
                    scalemodule.enabled = true;
                    scalemodule.separateAxes = false;
                    // The size multiplier falls linearly from 1 at birth to 0 at death, for
                    // example half size at mid-life.
                    AnimationCurve curveScale = new AnimationCurve();
                    curveScale.AddKey(new Keyframe(0f, 1f));
                    curveScale.AddKey(new Keyframe(1f, 0f));
                    scalemodule.size = new ParticleSystem.MinMaxCurve(1f, curveScale);
                }

                comment = "------------------------------------";
                comment = "----- COLLISION SETTINGS -----------";
                comment = "------------------------------------";

                collision.enabled = collisionEnabled;
                collision.type = ParticleSystemCollisionType.World;
                collision.mode = ParticleSystemCollisionMode.Collision3D;
                // lifetimeLoss 1 ends a particle at its first collision, which is what fires the
                // decal sub-emitter. Dampen 1 and bounce 0 stop it dead.
                collision.lifetimeLoss = 1f;
                collision.dampen = 1.0f;
                collision.bounce = 0f;
                // With dynamic colliders off, only static colliders are hit, so moving units do
                // not catch drops.
                collision.enableDynamicColliders = false;


                comment = "------------------------------------";
                comment = "----- RENDER SETTINGS --------------";
                comment = "------------------------------------";
                ParticleSystemRenderer render = ps.GetComponent<ParticleSystemRenderer>();
                if (decalmode)
                {
                    render.renderMode = ParticleSystemRenderMode.Billboard;
                }
                else
                {
                    render.renderMode = ParticleSystemRenderMode.Stretch;
                    // stretchAmt 0 gives a stretched length that does not depend on speed, leaving
                    // only lengthScale.
                    render.velocityScale = stretchAmt;
                    render.lengthScale = 1f;
                }
                
                render.material = material;
            
                render.receiveShadows = true;
                render.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            }

            /// <summary>
            /// Value 1 gives each of the three emitters a TeamColor using the mid red and mid blue
            /// materials, plus a SetTeamColorOnStart. Any emitter that already has a TeamColor is
            /// skipped, so repeat calls add nothing. Value 0 removes both components and restores
            /// each emitter's build-time material; any other value does nothing. Both act on the
            /// pooled template, so splats already spawned keep their look.
            /// </summary>
            public void BloodColor(int value)
            {
                if (value == 1)
                {
                    if (!SplatObject.transform.FindChildRecursive("midsplat").gameObject.GetComponent<TeamColor>())
                    {
                        TeamColor TM1 = SplatObject.transform.FindChildRecursive("midsplat").gameObject.AddComponent<TeamColor>();
                        TM1.redMaterial = midred;
                        TM1.blueMaterial = midblue;
                        TM1.gameObject.AddComponent<SetTeamColorOnStart>();
                    }
                    if (!SplatObject.transform.FindChildRecursive("tinysplats").gameObject.GetComponent<TeamColor>())
                    {
                        TeamColor TM2 = SplatObject.transform.FindChildRecursive("tinysplats").gameObject.AddComponent<TeamColor>();
                        // In team mode, tinysplats and bigsplats also get the mid materials rather
                        // than their own bright and dark ones.
                        TM2.redMaterial = midred;
                        TM2.blueMaterial = midblue;
                        TM2.gameObject.AddComponent<SetTeamColorOnStart>();
                    }
                    if (!SplatObject.transform.FindChildRecursive("bigsplats").gameObject.GetComponent<TeamColor>())
                    {
                        TeamColor TM3 = SplatObject.transform.FindChildRecursive("bigsplats").gameObject.AddComponent<TeamColor>();
                        TM3.redMaterial = midred;
                        TM3.blueMaterial = midblue;
                        TM3.gameObject.AddComponent<SetTeamColorOnStart>();
                    }

                }
                else
                if (value == 0)
                {
                    if (SplatObject.transform.FindChildRecursive("midsplat").gameObject.GetComponent<TeamColor>())
                    {
                        Destroy(SplatObject.transform.FindChildRecursive("midsplat").gameObject.GetComponent<TeamColor>());
                        Destroy(SplatObject.transform.FindChildRecursive("midsplat").gameObject.GetComponent<SetTeamColorOnStart>());
                        // GetComponentInChildren checks midsplat itself first, so its own renderer
                        // is the one reset, not the decal child's.
                        SplatObject.transform.FindChildRecursive("midsplat").GetComponentInChildren<Renderer>().material = midred;
                    }
                    if (SplatObject.transform.FindChildRecursive("tinysplats").gameObject.GetComponent<TeamColor>())
                    {
                        Destroy(SplatObject.transform.FindChildRecursive("tinysplats").gameObject.GetComponent<TeamColor>());
                        Destroy(SplatObject.transform.FindChildRecursive("tinysplats").gameObject.GetComponent<SetTeamColorOnStart>());
                        SplatObject.transform.FindChildRecursive("tinysplats").GetComponentInChildren<Renderer>().material = brightred;
                    }
                    if (SplatObject.transform.FindChildRecursive("bigsplats").gameObject.GetComponent<TeamColor>())
                    {
                        Destroy(SplatObject.transform.FindChildRecursive("bigsplats").gameObject.GetComponent<TeamColor>());
                        Destroy(SplatObject.transform.FindChildRecursive("bigsplats").gameObject.GetComponent<SetTeamColorOnStart>());
                        SplatObject.transform.FindChildRecursive("bigsplats").GetComponentInChildren<Renderer>().material = darkred;
                    }
                }
            }

        /// <summary>
        /// Polls once per frame until a ServiceLocator exists, then builds the two settings and
        /// appends them to the handler's bugs settings.
        /// </summary>
        public IEnumerator Settings()
        {
            yield return new WaitUntil(() => FindObjectOfType<ServiceLocator>() != null);
            GlobalSettingsHandler service = ServiceLocator.GetService<GlobalSettingsHandler>();
            // The dropdown index maps straight to BloodColor's value: 0 is Disable, 1 is Enable.
            // The default 0 matches the template, which is built without team colours.
            SettingsInstance colour = new SettingsInstance
            {
                currentValue = 0,
                defaultValue = 0,
                options = new string[]
                {
                        "Disable",
                        "Enable"
                },
                m_hideSetting = false,
                m_platform = SettingsInstance.Platform.Consoles | SettingsInstance.Platform.Steamdeck | SettingsInstance.Platform.Win,
                m_settingsKey = "Blood Team Color",
                settingName = "Blood Team Color",
                settingsType = SettingsInstance.SettingsType.Dropdown,
                toolTip = "Toggles whether or not blood is correspondent to the damaged unit's team."
            };
            colour.OnValueChanged += BloodColor;
            // The slider range 1 to 10 feeds BloodForce directly, and its default of 1 matches
            // BloodForce's initial value.
            SettingsInstance intensity = new SettingsInstance
            {
                currentSliderValue = 1f,
                defaultSliderValue = 1f,
                min = 1f,
                max = 10f,
                m_hideSetting = false,
                m_platform = SettingsInstance.Platform.Consoles | SettingsInstance.Platform.Steamdeck | SettingsInstance.Platform.Win,
                m_settingsKey = "Blood Intensity",
                settingName = "Blood Intensity",
                settingsType = SettingsInstance.SettingsType.Slider,
                toolTip = "Controls how extreme blood damage is."
            };
            intensity.OnSliderValueChanged += BloodIntensity;
            // The existing settings are copied into a list so the two entries can be appended. The
            // new array is then written into the private m_bugsSettings field by reflection.
            List<SettingsInstance> list = new List<SettingsInstance>(service.BugsSettings);
            list.Add(colour);
            list.Add(intensity);
            typeof(GlobalSettingsHandler).GetField("m_bugsSettings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, list.ToArray());
        }

        public void BloodIntensity(float value)
        {
            // Takes effect on the next hit, since every spawner reads BloodForce when it computes
            // strength. At 10, strength is ten times what it is at the default 1.
            BloodForce = value;
        }
    }
}
