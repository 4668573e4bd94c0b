/*
 * Builds minigame objects by hand and runs them on the simulated clock. The games are a rhythm
 * game started from a clickable object in a loaded level, free-standing flying notes, and a rock
 * band and shooting game played side by side. Builders create each root inactive, fill its fields
 * and sub-objects, and activate it last, so the component starts only once its references exist.
 * Score and lives readouts are held in sprite names and colours, which ShownScore and LifeColors
 * turn into values that can be compared.
 */
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Example;
using _Project._Scripts.Gameplay.ActivationResults;
using _Project._Scripts.Gameplay.ActivationTriggers;
using _Project._Scripts.Gameplay.Minigames;
using _Project._Scripts.Utils;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace _Project._Scripts.Tests
{
    public class MinigameTests : GameTest
    {
        private static readonly Color Active = Color.white, Inactive = Color.grey;

        private static GameObject Child(string name, Transform parent, Vector3 position = default)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// The object is deactivated before AddComponent, so the component's Awake and OnEnable
        /// wait until the caller activates it after setting its fields.
        /// </summary>
        private static T InactiveChild<T>(string name, Transform parent, Vector3 position = default) where T : Component
        {
            var go = Child(name, parent, position);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Each digit from 0 to 9 maps to a blank sprite named after that digit, so ShownScore can
        /// read the shown number back from sprite names. Two renderers give a two-digit readout
        /// such as "01".
        /// </summary>
        private static MinigameScore Score(Transform parent)
        {
            var score = Child("Score", parent).AddComponent<MinigameScore>();
            score.DigitToSprite = new IntToSpriteDict();
            for (var d = 0; d < 10; d++) score.DigitToSprite[d] = Prefabs.BlankSprite(d.ToString());
            score.DisplayRenderers = Enumerable.Range(0, 2).Select(i => Child($"Digit{i}", score.transform).AddComponent<SpriteRenderer>()).ToList();
            return score;
        }

        /// <summary>
        /// Two life sprites, each coloured Active or Inactive, so LifeColors reads how many lives
        /// remain.
        /// </summary>
        private static MinigameLivesUi Lives(Transform parent)
        {
            var lives = Child("Lives", parent).AddComponent<MinigameLivesUi>();
            lives.ColorActive = Active;
            lives.ColorInactive = Inactive;
            lives.LiveSprites = Enumerable.Range(0, 2).Select(i => Child($"Life{i}", lives.transform).AddComponent<SpriteRenderer>()).ToList();
            return lives;
        }

        private static List<Color> LifeColors(MinigameLivesUi lives) => lives.LiveSprites.Select(s => s.color).ToList();

        private static string ShownScore(MinigameScore score) => string.Concat(score.DisplayRenderers.Select(r => r.sprite.name));

        /// <summary>
        /// Spawn points sit at x -1 and x 1, so the sign of x tells which point a note came from.
        /// </summary>
        private static List<Transform> SpawnPoints(Transform parent) =>
            new List<Transform> { Child("SpawnLeft", parent, new Vector3(-1, 0)).transform, Child("SpawnRight", parent, new Vector3(1, 0)).transform };

        private static List<RockBandNote> Notes(Transform parent, int count) =>
            Enumerable.Range(0, count).Select(i => InactiveChild<RockBandNote>($"Note{i}", parent)).ToList();

        /// <summary>
        /// The rock band has 2 lives and notes at speed 6, spawned 2 per second, that live for 1
        /// unit of travel. It plays a one-minute song, uses only the left spawn point of the two,
        /// and its pool holds three notes.
        /// </summary>
        private static RockBandMinigame BuildRockBand()
        {
            var game = InactiveChild<RockBandMinigame>("RockBand", null);
            var go = game.gameObject;
            game.Settings = new RockBandGameSettings { LivesCount = 2, InitialNotesSpeed = 6, InitialNotesPerSecond = 2, DifficultyGrowthTimeout = 100, NotesLiveDistance = 1 };
            game.MiniGameAudio = go.AddComponent<AudioSource>();
            game.MiniGameAudio.playOnAwake = false;
            game.MiniGameAudio.clip = AudioClip.Create("song", 44100 * 60, 1, 44100, false);
            game.ScoreDisplay = Score(go.transform);
            game.LivesDisplay = Lives(go.transform);
            game.Musicians = new List<Animator> { Child("Drummer", go.transform).AddComponent<Animator>() };
            game.Fans = new List<Animator> { Child("Fan", go.transform).AddComponent<Animator>() };
            game.NoteSpawnPoints = SpawnPoints(go.transform).Take(1).ToList();
            game.NotesPool = Notes(go.transform, 3);
            game.NoteCollectedParticles = Child("Particles", go.transform).AddComponent<ParticleSystem>();
            go.SetActive(true);
            return game;
        }

        /// <summary>
        /// The shooting game has 2 lives and shows one target per second for 0.5 seconds. Its two
        /// targets sit at x 0 and x 3, with a hide offset of 1 and a show or hide duration of 0.5
        /// seconds.
        /// </summary>
        private static ShootingMiniGame BuildShooting()
        {
            var game = InactiveChild<ShootingMiniGame>("Shooting", null);
            game.Settings = new ShootingGameSettings { LivesCount = 2, InitialTargetsLifetime = 0.5f, InitialTargetsPerSecond = 1, DifficultyGrowthTimeout = 100, TargetMinLifetime = 0.5f };
            game.ScoreDisplay = Score(game.transform);
            game.LivesDisplay = Lives(game.transform);
            game.Targets = new List<ShootingGameTarget>();
            for (var i = 0; i < 2; i++)
            {
                var target = InactiveChild<ShootingGameTarget>($"Target{i}", game.transform, new Vector3(3 * i, 0));
                target.gameObject.AddComponent<BoxCollider2D>();
                target.ShowHideDuration = 0.5f;
                target.HideDeltaY = 1f;
                target.gameObject.SetActive(true);
                game.Targets.Add(target);
            }
            game.gameObject.SetActive(true);
            return game;
        }

        [Fact]
        public void ClickOnAMinigamesObjectStartsItEscEndsItAndRhythmBeatsScoreByTiming()
        {
            Boot("MainMenu");
            RhythmGame game = null;
            ClickOrTapTrigger stage = null;
            // The setup callback builds the game and its trigger inside the level before the scene
            // starts, with a sequence of three beats.
            var level = LevelScene.Load("Level_01", l =>
            {
                var go = Child("Rhythm", l.World, new Vector2(6, 2));
                game = go.AddComponent<RhythmGame>();
                game.OnMiniGameStarted = new UnityEvent();
                game.OnMiniGameFinished = new UnityEvent();
                game.ZoomLevel = 7;
                var dancer = Child("Dancer", go.transform);
                dancer.AddComponent<SpriteRenderer>();
                game.GameAnimator = dancer.AddComponent<Animator>();
                game.GameAnimator.DefaultState = "Idle";
                foreach (var state in new[] { "Idle", "Success", "Failure" }) game.GameAnimator.SetStateLength(state, 0.5f);
                (game.StartGameTrigger, game.SuccessTrigger, game.FailureTrigger, game.SpeedParam) = ("Beat", "Success", "Failure", "Speed");
                // Each element lasts 1 second. A press 0.5 seconds in falls within the perfect
                // window of ±0.1, and a press between 0.2 and 0.8 falls within the normal window
                // of ±0.3.
                game.GameSequence = Enumerable.Range(0, 3)
                    .Select(_ => new RhythmGameElement { Duration = 1, PerfectTime = 0.5f, PerfectRange = 0.1f, NormalRange = 0.3f }).ToList();
                stage = l.Clickable("Stage", new Vector2(-3, 1));
                stage.gameObject.AddComponent<Result_StartMiniGame>().MiniGame = game;
            });
            var finished = 0;
            game.OnMiniGameFinished.AddListener(() => finished++);
            var log = new List<string>();
            Application.logMessageReceived += (message, _, _) => log.Add(message);
            Engine.Run(LevelScene.StartSeconds);
            game.GameAnimator.GetComponent<SpriteRenderer>().SetVisible(true);

            // Clicking the stage starts the game, and the camera centres on (6, 2) at zoom 7.
            // Escape then finishes the game and sets the zoom back to 5.
            Click(level.ScreenPoint(stage));
            Engine.Run(0.6f);
            Assert.Equal(new Vector2(6, 2), (Vector2)level.Camera.transform.position);
            Assert.Equal(7f, level.CameraControls.ZoomLevel);
            PressKey(KeyCode.Escape);
            Assert.Equal(1, finished);
            Assert.Equal(5f, level.CameraControls.ZoomLevel);
            Engine.Run(2f);
            Assert.Equal(new[] { "Beat" }, game.GameAnimator.FiredTriggers);

            // In this direct run, the press at 0.5 seconds lands in the first element's perfect
            // window. The press at 1.7 seconds falls 0.7 into the second element, inside its
            // normal window, so both presses give Success. The third element passes with no press
            // and gives Failure. The first Beat in the list is left over from the escaped run, and
            // the logged score of 3 is the total for the two hits.
            game.StartMiniGame(level.CameraControls);
            Engine.Run(0.5f);
            PressKey(KeyCode.Space);
            Engine.Run(1.2f);
            PressKey(KeyCode.Space);
            Engine.Run(2.2f);
            Assert.Equal(new[] { "Beat", "Beat", "Success", "Beat", "Success", "Beat", "Failure" }, game.GameAnimator.FiredTriggers);
            Assert.Contains("Rhythm Game score: 3", log);
            Assert.Equal(2, finished);
        }

        [Fact]
        public void FlyingNotesSpawnTurnByTurnAndFlyUpUntilTheirDistance()
        {
            var notes = InactiveChild<FlyingNotes>("FlyingNotes", null);
            notes.InitialNotesSpeed = 6;
            notes.InitialNotesPerSecond = 1;
            notes.NotesLiveDistance = 1;
            notes.NoteSpawnPoints = SpawnPoints(notes.transform);
            notes.NotesPool = Notes(notes.transform, 2);
            notes.gameObject.SetActive(true);

            // At one note per second, nothing shows at 0.9 seconds and one note shows by 1.1
            // seconds, on a spawn point at x ±1 and already moved up.
            Engine.Run(0.9f);
            Assert.DoesNotContain(notes.NotesPool, n => n.gameObject.activeSelf);
            Engine.Run(0.2f);
            var first = Assert.Single(notes.NotesPool, n => n.gameObject.activeSelf);
            var spawnX = first.transform.position.x;
            Assert.Equal(1f, Mathf.Abs(spawnX));
            Assert.InRange(first.transform.position.y, 0.05f, 1f);

            // At speed 6 a note covers its 1 unit in about 0.17 seconds, so it is back in the pool
            // within the next half second.
            Engine.Run(0.5f);
            Assert.False(first.gameObject.activeSelf);
            // The next note spawns on the other point, so spawns alternate between the two.
            Engine.Run(0.5f);
            var second = Assert.Single(notes.NotesPool, n => n.gameObject.activeSelf);
            Assert.Equal(-spawnX, second.transform.position.x);

            // With one spawn point left, the notes go on spawning there.
            notes.NoteSpawnPoints.RemoveAt(1);
            Engine.Run(1f);
            Assert.Equal(-1f, Assert.Single(notes.NotesPool, n => n.gameObject.activeSelf).transform.position.x);
        }

        [Fact]
        public void RockBandAndShootingScoreHitsLoseLivesOnMissesAndEndAtNone()
        {
            var band = BuildRockBand();
            var shooting = BuildShooting();
            band.Play();
            shooting.Play();

            Engine.Run(0.6f);
            Assert.True(band.MiniGameAudio.isPlaying);
            Assert.True(band.Musicians[0].GetBool("IsPlaying"));
            Assert.True(band.Fans[0].GetBool("IsDancing"));
            Assert.All(shooting.Targets, t => Assert.Equal((true, -1f), (t.IsHidden, t.transform.position.y)));
            var note = Assert.Single(band.NotesPool, n => n.gameObject.activeSelf);
            Assert.Equal(1f, Mathf.Abs(note.transform.position.x));
            Assert.InRange(note.transform.position.y, 0.05f, 0.9f);
            // Collecting a note hides it, raises the score to 01 and plays the particles where the
            // note was.
            note.Execute();
            Assert.False(note.gameObject.activeSelf);
            Assert.Equal("01", ShownScore(band.ScoreDisplay));
            Assert.True(band.NoteCollectedParticles.isPlaying);
            Assert.Equal(note.transform.position, band.NoteCollectedParticles.transform.position);

            // A shown target takes hits only once it is half way up.
            Engine.Run(0.5f);
            Assert.DoesNotContain(shooting.Targets, t => t.GetComponent<Collider2D>().enabled);
            Engine.Run(0.2f);
            // By 1.3 seconds the band has lost one of its two lives to a note that was not
            // collected.
            Assert.Equal(new[] { Active, Inactive }, LifeColors(band.LivesDisplay));
            var target = Assert.Single(shooting.Targets, t => !t.IsHidden);
            target.Execute();
            Assert.Equal("01", ShownScore(shooting.ScoreDisplay));

            // By 1.9 seconds the band has no lives left, which stops the song and the musician and
            // fan animations. The hit target has hidden again, and the shooting game still has
            // both lives.
            Engine.Run(0.6f);
            Assert.Equal(new[] { Inactive, Inactive }, LifeColors(band.LivesDisplay));
            Assert.False(band.MiniGameAudio.isPlaying);
            Assert.False(band.Musicians[0].GetBool("IsPlaying"));
            Assert.False(band.Fans[0].GetBool("IsDancing"));
            Assert.Equal((true, -1f), (target.IsHidden, target.transform.position.y));
            Assert.Equal(new[] { Active, Active }, LifeColors(shooting.LivesDisplay));

            // Targets left unhit cost one life each: the first by 3.2 seconds and the second by
            // 4.3. 0.6 seconds later every target is shown at rest height 0.
            Engine.Run(1.3f);
            Assert.Equal(new[] { Active, Inactive }, LifeColors(shooting.LivesDisplay));
            Engine.Run(1.1f);
            Assert.Equal(new[] { Inactive, Inactive }, LifeColors(shooting.LivesDisplay));
            Engine.Run(0.6f);
            Assert.All(shooting.Targets, t => Assert.Equal((false, 0f), (t.IsHidden, t.transform.position.y)));
        }
    }
}
