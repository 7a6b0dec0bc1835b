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
        private const float InverseTen = 0.1f;
        private bool _paused;

        // Art is missing: every sound effect and song asset plays these silent placeholders.
        private readonly string _audioDirectory;
        private readonly List<Tracked> _instances = new List<Tracked>();
        private SoundEffect _soundEffect;
        private Song _song;
        private int _musicLevel;
        private int _effectsLevel;
        private float _musicVolumeFactor = 1f;

        private struct Tracked {
            public SoundEffectInstance Instance;
            public float Volume;
            public bool OneShot;
        }

        public Audio(ContentManager content) {
            _audioDirectory = Path.Combine(AppContext.BaseDirectory, content.RootDirectory, "Audio");
            _musicLevel = 10;
            _effectsLevel = 10;
        }

        public int MusicLevel {
            get { return _musicLevel; }
            set {
                _musicLevel = value;
                ApplyMusicVolume();
            }
        }

        public int EffectsLevel {
            get { return _effectsLevel; }
            set {
                _effectsLevel = value;
                Prune();
                foreach (Tracked tracked in _instances) {
                    tracked.Instance.Volume = EffectVolume(tracked.Volume);
                }
            }
        }

        public float MusicVolumeFactor {
            get { return _musicVolumeFactor; }
            set {
                _musicVolumeFactor = value;
                ApplyMusicVolume();
            }
        }

        public bool Paused {
            get { return _paused; }
        }

        public SoundEffectInstance Play(SoundEffectTemplate template) {
            if (template == null) {
                return null;
            }
            SoundEffectInstance instance = Create(template, false, true);
            instance.Play();
            return instance;
        }

        public SoundEffectInstance CreateInstance(SoundEffectTemplate template, bool loop) {
            return Create(template, loop, false);
        }

        public void PlayMusic(string songAssetName) {
            if (_song == null) {
                _song = Song.FromUri(songAssetName, new Uri(Path.Combine(_audioDirectory, "silence.ogg")));
            }
            MediaPlayer.IsRepeating = true;
            ApplyMusicVolume();
            MediaPlayer.Play(_song);
        }

        public void StopMusic() {
            MediaPlayer.Stop();
        }

        public void Pause() {
            _paused = true;
            Prune();
            foreach (Tracked tracked in _instances) {
                if (tracked.Instance.State == SoundState.Playing) {
                    tracked.Instance.Pause();
                }
            }
        }

        public void Resume() {
            _paused = false;
            Prune();
            foreach (Tracked tracked in _instances) {
                if (tracked.Instance.State == SoundState.Paused) {
                    tracked.Instance.Resume();
                }
            }
        }

        private SoundEffectInstance Create(SoundEffectTemplate template, bool loop, bool oneShot) {
            if (_soundEffect == null) {
                using (Stream stream = File.OpenRead(Path.Combine(_audioDirectory, "silence.wav"))) {
                    _soundEffect = SoundEffect.FromStream(stream);
                }
            }
            Prune();
            SoundEffectInstance instance = _soundEffect.CreateInstance();
            instance.IsLooped = loop;
            instance.Volume = EffectVolume(template.Volume);
            instance.Pitch = MathHelper.Clamp(template.Pitch, -1f, 1f);
            _instances.Add(new Tracked { Instance = instance, Volume = template.Volume, OneShot = oneShot });
            return instance;
        }

        // Forgets disposed instances, and one-shot sounds that have ended.
        private void Prune() {
            _instances.RemoveAll(t => t.Instance.IsDisposed || (t.OneShot && t.Instance.State == SoundState.Stopped));
        }

        private float EffectVolume(float volume) {
            return MathHelper.Clamp(volume * _effectsLevel * InverseTen, 0f, 1f);
        }

        private void ApplyMusicVolume() {
            MediaPlayer.Volume = MathHelper.Clamp(_musicLevel * InverseTen * _musicVolumeFactor, 0f, 1f);
        }
    }
}
