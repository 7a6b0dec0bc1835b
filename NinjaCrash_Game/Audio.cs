/*
 * Plays sound effects and music through XNA's audio classes, at volumes scaled by player levels
 * where 10 means full gain. Play builds a SoundEffectInstance from one lazily loaded SoundEffect,
 * applies the template's volume and pitch, starts it and keeps it in a list so Pause and Resume
 * can reach it later. Music goes through the static MediaPlayer, and the MusicLevel and
 * MusicVolumeFactor setters recompute its volume together. Prune runs before each new instance and
 * on every pause or resume, dropping finished entries.
 */
using Microsoft.Xna.Framework.Audio;
using NinjaCrash.Game;
using NinjaCrash.Video;
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using NinjaCrash.Templates;

namespace NinjaCrash.Game {
    public sealed class Audio {
        /// <summary>
        /// Turns a level into a gain: level 10 gives 1.
        /// </summary>
        private const float InverseTen = 0.1f;
        private bool _paused;

        // Art is missing: every sound plays the silent placeholders of this folder.
        private readonly string _directory;
        /// <summary>
        /// Holds every instance made by CreateInstance. Prune keeps looped ones even when stopped,
        /// so Pause and Resume still find them.
        /// </summary>
        private readonly List<SoundEffectInstance> _instances = new List<SoundEffectInstance>();
        private SoundEffect _soundEffect;
        private Song _song;
        private int _musicLevel = 10;
        private float _musicVolumeFactor = 1f;

        public Audio(ContentManager content) {
            _directory = Path.Combine(AppContext.BaseDirectory, content.RootDirectory, "Audio");
        }

        public int EffectsLevel { get; set; } = 10;

        public int MusicLevel {
            set {
                _musicLevel = value;
                // Re-runs the factor setter so that MediaPlayer.Volume picks up the new level.
                MusicVolumeFactor = _musicVolumeFactor;
            }
        }

        public float MusicVolumeFactor {
            set {
                _musicVolumeFactor = value;
                // Example: level 7 and factor 0.5 give 7 × 0.1 × 0.5 = 0.35. Any product above 1
                // is clamped to 1.
                MediaPlayer.Volume = MathHelper.Clamp(_musicLevel * InverseTen * value, 0f, 1f);
            }
        }

        public SoundEffectInstance Play(SoundEffectTemplate template) {
            return Play(template, false);
        }

        public SoundEffectInstance Play(SoundEffectTemplate template, bool loop) {
            // A null template gives a null result, and nothing is played.
            SoundEffectInstance instance = template == null ? null : CreateInstance(template, loop);
            try {
                instance?.Play();
            } catch (InstancePlayLimitException) {
                // More sounds at once than the device plays: this one is dropped.
            }
            // The instance is returned even when the play limit dropped it, so callers can still
            // stop or dispose it.
            return instance;
        }

        private SoundEffectInstance CreateInstance(SoundEffectTemplate template, bool loop) {
            _soundEffect ??= SoundEffect.FromFile(Path.Combine(_directory, "silence.wav"));
            Prune();
            SoundEffectInstance instance = _soundEffect.CreateInstance();
            instance.IsLooped = loop;
            // Example: a template volume of 0.8 at effects level 5 gives 0.4.
            instance.Volume = MathHelper.Clamp(template.Volume * EffectsLevel * InverseTen, 0f, 1f);
            // XNA accepts pitch only in the range −1 to 1.
            instance.Pitch = MathHelper.Clamp(template.Pitch, -1f, 1f);
            _instances.Add(instance);
            return instance;
        }

        public void PlayMusic(string songAssetName) {
            // The ??= creates the Song on the first call only, and later calls replay that same
            // Song.
            _song ??= Song.FromUri(songAssetName, new Uri(Path.Combine(_directory, "silence.ogg")));
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(_song);
        }

        public void StopMusic() {
            MediaPlayer.Stop();
        }

        public void Pause() {
            _paused = true;
            Prune();
            // Only playing instances are paused. Resume then resumes every paused one.
            _instances.ForEach(i => { if (i.State == SoundState.Playing) i.Pause(); });
        }

        public void Resume() {
            _paused = false;
            Prune();
            _instances.ForEach(i => { if (i.State == SoundState.Paused) i.Resume(); });
        }

        private void Prune() {
            _instances.RemoveAll(i => i.IsDisposed || (!i.IsLooped && i.State == SoundState.Stopped));
        }
    }
}
