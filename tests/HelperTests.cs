/*
 * Exercises small gameplay and editor helper components, each on objects built inside the test.
 * Most objects are made inactive, configured, then activated, so each component's Awake and
 * OnEnable find their fields already set. The tests cover animation events and random transitions,
 * animator culling, audio master and slave sync, and UI and scene helpers. They also cover
 * game-mode hooks, colour schemes, sprite atlases, edit-mode randomizers and the Listener create
 * and dispose pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts._Animation;
using _Project._Scripts.Core;
using _Project._Scripts.GalaxyManager;
using _Project._Scripts.Gameplay.ParallaxLayer;
using _Project._Scripts.Gameplay.UI;
using _Project._Scripts.Utils;
using PathCreation;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;
using static _Project._Scripts.Example.Prefabs;

namespace _Project._Scripts.Tests
{
    public class HelperTests : GameTest
    {
        /// <summary>
        /// Callers add and fill components before SetActive(true), which is when those components
        /// wake.
        /// </summary>
        private static GameObject Inactive(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Compares by distance rounded to four decimals, so small float error in positions does
        /// not fail the test.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual) =>
            Assert.Equal(0f, Vector3.Distance(expected, actual), 4);

        private static Animator Animated(string name, bool visible, params StateMachineBehaviour[] behaviours)
        {
            var go = Inactive(name);
            // SetVisible decides whether the renderer counts as seen, which the culling test
            // relies on.
            go.AddComponent<SpriteRenderer>().SetVisible(visible);
            var animator = go.AddComponent<Animator>();
            animator.DefaultState = "Idle";
            // Behaviours sit on the Walk state, so they react only when the animator enters Walk.
            foreach (var b in behaviours) animator.AddBehaviour(b, "Walk");
            go.SetActive(true);
            return animator;
        }

        // Animation, audio, scene and game helpers

        [Fact]
        public void AnimationHelpersPlaySfxSetSortingAndDriveTheAnimatorParameters()
        {
            var events = new GameObject("Character").AddComponent<AnimatorEvents>();
            var source = events.gameObject.AddComponent<AudioSource>();
            events.RelatedSortingGroup = new GameObject("Body").AddComponent<SortingGroup>();
            var step = AudioClip.Create("step", 100, 1, 100, false);

            // With the static mute flag set PlaySfx plays nothing; being static, the flag is
            // cleared again before the next call.
            AnimatorEvents.MuteAnimationSfx = true;
            events.PlaySfx(step);
            Assert.Null(source.LastOneShot);
            AnimatorEvents.MuteAnimationSfx = false;
            events.SetSortingGroupOrder(7);
            events.PlaySfx(step);
            Assert.Equal(7, events.RelatedSortingGroup.sortingOrder);
            Assert.Same(step, source.LastOneShot);

            // A fixed seed makes the 400 draws repeatable.
            Random.InitState(3);
            var asset = ScriptableObject.CreateInstance<RandomNextAnimation>();
            // Weights 1, 0, 3 belong to transition indices 1 to 3, so index 2 is never drawn and
            // index 3 should come up about 3/4 of the time, near 300 of 400.
            asset.probabilities = new List<float> { 1, 0, 3 };
            // The animator's copy of the asset, its weights loaded before Awake.
            var next = UnityEngine.Object.Instantiate(asset);
            var animator = Animated("Walker", true, next, ScriptableObject.CreateInstance<StartRandomSetting>());
            var drawn = new List<(int index, float speed)>();
            for (var i = 0; i < 400; i++)
            {
                // Going back to Idle each time makes every Play("Walk") a fresh entry into Walk,
                // so the behaviours draw again.
                animator.Play("Idle");
                animator.Play("Walk");
                drawn.Add((animator.GetInteger("transitionIndex"), animator.GetFloat("speed")));
            }
            Assert.DoesNotContain(drawn, d => d.index == 2);
            Assert.InRange(drawn.Count(d => d.index == 3), 260, 340);
            // StartRandomSetting picks a speed once, so all 400 entries report one value, expected
            // between 0.9 and 1.2.
            Assert.InRange(drawn.Select(d => d.speed).Distinct().Single(), 0.9f, 1.2f);
            Engine.Frame();
            Assert.Equal(1, animator.GetInteger("transitionIndex"));

            // With no weights the behaviour leaves transitionIndex at 0.
            var unweighted = Animated("Still", true, ScriptableObject.CreateInstance<RandomNextAnimation>());
            unweighted.Play("Walk");
            Assert.Equal(0, unweighted.GetInteger("transitionIndex"));
        }

        [Fact]
        public void CullersTurnAnimatorsOffWhileUnseenAndSoftlyBackOnWhenSeen()
        {
            var seen = Animated("Seen", true);
            var unseen = new[] { Animated("Unseen1", false), Animated("Unseen2", false) };
            var ui = Animated("Ui", false);
            // Layer 5 is excluded by the predicate given to the soft culler below, so this
            // invisible animator stays enabled.
            ui.gameObject.layer = 5;
            var renderer = new GameObject("Body").AddComponent<SpriteRenderer>();
            var scriptable = renderer.gameObject.AddComponent<ScriptableAnimator>();

            // The soft culler handles Animator and the plain culler handles ScriptableAnimator;
            // one frame lets both disable what is unseen.
            AnimatorSoftCuller.SetToAll<Animator>(a => a.gameObject.layer != 5, new GameObject("Level"), 1);
            AnimatorCuller.SetToAll<ScriptableAnimator>(_ => true);
            Engine.Frame();
            Assert.Equal((true, false, false, true, false), (seen.enabled, unseen[0].enabled, unseen[1].enabled, ui.enabled, scriptable.enabled));

            foreach (var a in unseen) a.GetComponent<Renderer>().SetVisible(true);
            renderer.SetVisible(true);
            Engine.Frame();
            // Both unseen animators turn visible in the same frame, but with the soft culler's
            // final argument 1 they come back one per frame: one now, both after the next frame.
            // The plain culler turns its animator on at once.
            Assert.Equal(1, unseen.Count(a => a.enabled));
            Assert.True(scriptable.enabled);
            Engine.Frame();
            Assert.All(unseen, a => Assert.True(a.enabled));
        }

        [Fact]
        public void AudioHelpersKeepSlavesInStepAndMakeAButtonPerClip()
        {
            var clip = AudioClip.Create("band", 10000, 1, 1000, false);
            var master = new GameObject("Master", typeof(AudioSource), typeof(AudioMaster)).GetComponent<AudioSource>();
            master.clip = clip;
            master.Play();
            // At 1000 samples per second, three seconds of play put the master near sample 3000.
            Engine.Run(3f);
            var slave = Inactive("Slave").AddComponent<AudioSource>();
            slave.clip = clip;
            slave.gameObject.AddComponent<AudioSlave>();
            slave.gameObject.SetActive(true);
            // A slave takes its master's timeSamples when it is activated.
            Assert.Equal(master.timeSamples, slave.timeSamples);
            Assert.InRange(slave.timeSamples, 2900, 3100);
            // A slave that wakes before its master still joins it.
            var band = Inactive("Band");
            var early = Inactive("EarlySlave", band.transform).AddComponent<AudioSource>();
            early.clip = clip;
            early.gameObject.AddComponent<AudioSlave>();
            early.gameObject.SetActive(true);
            var late = Inactive("LateMaster", band.transform).AddComponent<AudioSource>();
            late.clip = clip;
            late.timeSamples = 2000;
            late.gameObject.AddComponent<AudioMaster>();
            late.gameObject.SetActive(true);
            // With the first master off, the late master at 2000 is the one the early slave joins
            // when Band is activated.
            master.gameObject.SetActive(false);
            band.SetActive(true);
            Assert.Equal(2000, early.timeSamples);

            var prefab = new GameObject("ClipButton", typeof(AudioSource));
            new GameObject("Label", typeof(Text)).transform.SetParent(prefab.transform);
            var sfxTest = Inactive("SfxTest").AddComponent<SfxTest>();
            sfxTest.GridLayout = UiObject("Grid", null).AddComponent<GridLayoutGroup>();
            sfxTest.Clips = new List<AudioClip> { AudioClip.Create("door", 100, 1, 100, false), clip };
            sfxTest.ClipPlayButton = prefab;
            sfxTest.gameObject.SetActive(true);

            // SfxTest makes one prefab copy per clip under the grid, in list order, each labelled
            // with its clip's name.
            var buttons = sfxTest.GridLayout.GetComponentsInChildren<AudioSource>();
            Assert.Equal(new[] { ("door", "door"), ("band", "band") }, buttons.Select(b => (b.clip.name, b.GetComponentInChildren<Text>().text)));
        }

        [Fact]
        public void SceneHelpersFollowTheCameraMoveAlongPathsSetTexturesBlurTheViewAndCountFrames()
        {
            LevelScene level = null;
            Boot("Level_01", () => level = LevelScene.Build());
            var hills = new GameObject("Hills").AddComponent<ParallaxLayerController>();
            hills.transform.position = new Vector3(1, 2, 0);
            hills.ParallaxCoefficient = 0.5f;
            var blur = Inactive("Blur");
            var rawImage = blur.AddComponent<RawImage>();
            rawImage.enabled = false;
            var blurred = blur.AddComponent<CameraBlurredTexture>();
            // SetField writes the blur's private fields: the RawImage it drives and a 1920×1080
            // render texture.
            LevelScene.SetField(blurred, "RawImage", rawImage);
            LevelScene.SetField(blurred, "_renderTexture", new RenderTexture(1920, 1080, 24));
            blur.SetActive(true);
            var fps = new GameObject("Fps").AddComponent<FpsDisplay>();
            fps.FpsText = fps.gameObject.AddComponent<Text>();
            Engine.Frame();
            // Before the camera moves, the raw image stays off.
            Assert.False(rawImage.enabled);
            level.CameraControls.MoveInstantlyTo(new Vector2(4, -2));
            Engine.Frame();
            // With coefficient 0.5 the hills shift by half the camera's move: (4, −2) × 0.5 = (2,
            // −1), taking them from (1, 2) to (3, 1).
            Near(new Vector3(3, 1, 0), hills.transform.position);
            // After the move the blurred image shows, while the camera itself still renders to
            // screen with every layer, culling mask −1.
            Assert.True(rawImage.enabled);
            Assert.Null(level.Camera.targetTexture);
            Assert.Equal(-1, level.Camera.cullingMask);
            Assert.Equal("60", fps.FpsText.text);

            var creator = new GameObject("Road").AddComponent<PathCreator>();
            creator.SetPoints(new[] { Vector3.zero, new Vector3(10, 0, 0), new Vector3(10, 10, 0) });
            var mover = new GameObject("Car").AddComponent<VertexPathMoover>();
            mover.transform.position = new Vector3(2, 0.5f, 0);
            mover.SetVertexPath(creator.path);
            // The path runs (0,0) to (10,0) to (10,10), 20 units in all. The car at (2, 0.5) sits
            // 0.5 above it, and the first update returns the (0, −0.5, 0) step onto the path.
            Near(new Vector3(0, -0.5f, 0), mover.ControllerUpdate(1f));
            Assert.True(mover.IsOnPath);
            mover.ControllerUpdate(11f);
            // Eleven units on from distance 2 give 13, which is (10, 3) on the second leg.
            Near(new Vector3(10, 3, 0), mover.transform.position);
            // Past the end it goes round from the start.
            mover.ControllerUpdate(10f);
            // 13 + 10 = 23 passes the 20-unit end and wraps to 3, which is (3, 0).
            Near(new Vector3(3, 0, 0), mover.transform.position);

            var spark = new Texture2D(4, 4);
            var particles = Inactive("Sparks").AddComponent<ParticleSystemRenderer>();
            particles.gameObject.AddComponent<ParticlePropertyBlockSerialyser>().MainTexture = spark;
            particles.gameObject.SetActive(true);
            var block = new MaterialPropertyBlock();
            particles.GetPropertyBlock(block, 0);
            // The texture is read back from the renderer's property block for material index 0,
            // under _MainTex.
            Assert.Same(spark, block.GetTexture(Shader.PropertyToID("_MainTex")));
        }

        private static TextMeshPro Copyright()
        {
            var go = Inactive("Copyright");
            var text = go.AddComponent<TextMeshPro>();
            go.AddComponent<CopyrightText>();
            go.SetActive(true);
            return text;
        }

        [Fact]
        public void GameHelpersFollowTheModeConfigColourSchemeAndSceneAtlas()
        {
            var shown = new List<string>();
            var gm = Boot("MainMenu", () =>
            {
                foreach (var mode in new[] { GameMode.BigFish_CE, GameMode.Steam })
                {
                    var invoke = Inactive(mode.ToString()).AddComponent<InvokeForGameMode>();
                    invoke.GameMode = mode;
                    invoke.Actions = new UnityEvent();
                    invoke.Actions.AddListener(() => shown.Add(invoke.name));
                    invoke.gameObject.SetActive(true);
                }
            }, GameMode.BigFish_CE);
            // Only the InvokeForGameMode whose mode matches the BigFish_CE boot fires its actions.
            Assert.Equal(new[] { "BigFish_CE" }, shown);
            gm.Config.Copyright = "(c) Dalvetra";
            Assert.Equal("(c) Dalvetra", Copyright().text);
            gm.Config.Copyright = null;
            Assert.False(Copyright().gameObject.activeSelf);

            var logged = new List<string>();
            Application.logMessageReceived += (text, _, _) => logged.Add(text);
            var social = new GameObject("Social").AddComponent<SocialMediaHelper>();
            social.WishListUrl = "https://wish";
            social.OpenWishList();
            // The test environment logs OpenURL calls, so the single log line shows the wish-list
            // URL was opened.
            Assert.Equal(new[] { "OpenURL: https://wish" }, logged);

            var splash = gm.SceneService.SplashScreen.transform;
            var image = UiObject("Logo", splash).AddComponent<Image>();
            image.gameObject.AddComponent<ImageMaterialSetter>().UseStencil = true;
            var sprite = Inactive("Alien", splash).AddComponent<SpriteRenderer>();
            sprite.gameObject.AddComponent<SpriteRendererMaterialSetter>();
            var scheme = gm.ColorSchemes.ColorSchemes_[0].NightScheme;
            // Setting the loading-screen colour passes the scheme to the material setters under
            // the splash screen. The stencil image gets MaterialWithStencil, and the sprite gets
            // Material even though its object is inactive.
            gm.SetLoadingScreenColor(scheme);
            Assert.Same(scheme.MaterialWithStencil, image.material);
            Assert.Same(scheme.Material, sprite.material);

            var menu = new SpriteAtlas();
            Engine.AddAsset("LevelAtlases/MainMenu", menu);
            var given = new List<SpriteAtlas>();
            // Any tag, "a" or "b", is answered with the MainMenu atlas.
            SpriteAtlasManager.RequestAtlas("a", given.Add);
            // Kept, not loaded again.
            Engine.AddAsset("LevelAtlases/MainMenu", new SpriteAtlas());
            SpriteAtlasManager.RequestAtlas("b", given.Add);
            Assert.Equal(new[] { menu, menu }, given);
        }

        // Edit-mode tools

        private static (Randomizer randomizer, List<SpriteRenderer> renderers) BuildRandomized(List<Sprite> sprites, int seed = 0)
        {
            var root = Inactive("Rocks");
            var randomizer = root.AddComponent<Randomizer>();
            // SetField writes the private seed, which the helper takes from its argument.
            LevelScene.SetField(randomizer, "_generationSeed", seed);
            var renderers = new List<SpriteRenderer>();
            for (var i = 0; i < 8; i++)
            {
                var rock = Inactive($"Rock{i}", root.transform);
                renderers.Add(rock.AddComponent<SpriteRenderer>());
                rock.AddComponent<RandomSpriteSetter>().PossibleSprites = sprites;
                // Rock3 stays inactive, so the later asserts also cover a setter on an inactive
                // child.
                rock.SetActive(i != 3);
            }
            root.SetActive(true);
            return (randomizer, renderers);
        }

        [Fact]
        public void EditModeToolsRandomizeSpritesAndScatterChildrenOnlyOutsidePlayMode()
        {
            var sprites = Enumerable.Range(0, 4).Select(i => BlankSprite($"rock{i}")).ToList();
            var (randomizer, renderers) = BuildRandomized(sprites);
            var bounds = new GameObject("Bounds").AddComponent<CameraBounds>();
            bounds.transform.position = new Vector3(-5, 1, 2);
            bounds.TopRightPoint = new Vector3(5, 4, 0);
            for (var i = 0; i < 10; i++) new GameObject($"Cloud{i}").transform.SetParent(bounds.transform, false);
            var clouds = bounds.transform.Cast<Transform>().ToList();
            randomizer.NewSeed();
            renderers[0].GetComponent<RandomSpriteSetter>().Randomize();
            bounds.RandomizeChildrenPos();
            // While Application.isPlaying is true, none of NewSeed, Randomize or
            // RandomizeChildrenPos changes anything.
            Assert.All(renderers, r => Assert.Null(r.sprite));
            Assert.All(clouds, c => Assert.Equal(new Vector3(-5, 1, 2), c.position));

            Application.isPlaying = false;
            randomizer.NewSeed();
            // Out of play mode NewSeed gives every setter a sprite from the list, inactive Rock3
            // included.
            Assert.All(renderers, r => Assert.Contains(r.sprite, sprites));
            var (_, drawn) = BuildRandomized(sprites);
            // A fresh set built with the helper's default seed draws on activation, more than one
            // distinct sprite across its eight rocks.
            Assert.True(drawn.Select(r => r.sprite).Distinct().Count() > 1);
            var (_, kept) = BuildRandomized(sprites, 12345);
            // A set built with seed 12345 gets no sprites on activation.
            Assert.All(kept, r => Assert.Null(r.sprite));
            var sprite = renderers[0].sprite;
            sprites.Clear();
            // With the sprite list emptied, Randomize leaves the current sprite in place.
            renderers[0].GetComponent<RandomSpriteSetter>().Randomize();
            Assert.Same(sprite, renderers[0].sprite);

            bounds.RandomizeChildrenPos();
            // Children land inside the box from the bounds position (−5, 1) to TopRightPoint (5,
            // 4), with z set to 0 even though the bounds sit at z 2.
            Assert.All(clouds, c => Assert.Equal((true, true, 0f), (c.position.x is >= -5 and <= 5, c.position.y is >= 1 and <= 4, c.position.z)));
            Assert.True(clouds.Select(c => c.position.x).Distinct().Count() > 1);
        }

        // Listener helper

        private sealed class GalaxyListener : IDisposable
        {
            /// <summary>
            /// Records that Dispose ran, so the test can see it after the field is nulled.
            /// </summary>
            public bool Disposed;
            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void ListenerIsCreatedOnceAndDisposedWithItsField()
        {
            GalaxyListener listener = null;
            // Create fills the field only when it is null, so the second call keeps the first
            // instance.
            Listener.Create(ref listener);
            var first = listener;
            Listener.Create(ref listener);
            Assert.Same(first, listener);

            // Dispose disposes the instance and nulls the field; a second call on the null field
            // is expected not to throw.
            Listener.Dispose(ref listener);
            Assert.True(first.Disposed);
            Assert.Null(listener);
            Listener.Dispose(ref listener);
        }
    }
}
