#region Using

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.Gui;
using NinjaCrash.Templates;
using NinjaCrash.Video;

#endregion

namespace NinjaCrash.Game.Gui {
    public sealed partial class Screen {
        private readonly Audio _audio;
        private int _focusedItemIndex;
        private bool _visible;

        public bool Visible {
            get {
                return _visible;
            }
        }

        private const SceneDepth Depth = SceneDepth.HUD;

        private readonly Scene _scene;
        private readonly ScreenTemplate _template;
        private readonly IScreenItem[] _screenItems;
        private readonly int[] _screenItemIds;
        private readonly Renderable[] _backgrounds;

        public event EventHandler<Screen, CommandIssuedEventArgs> CommandIssued;
        public event EventHandler<Screen, ScreenItemValueChangedEventArgs> ScreenItemValueChanged;
        public event EventHandler<Screen, EventArgs> Cancelled;

        public Screen(ContentManager content, Scene scene, Audio audio, ScreenTemplate template) {
            _scene = scene;
            _audio = audio;
            _template = template;
            _backgrounds = new Renderable[template.Backgrounds.Length];
            _screenItems = new IScreenItem[template.ScreenItems.Length];
            _screenItemIds = new int[template.ScreenItems.Length];
            _focusedItemIndex = -1;

            Vector2 position = template.ScreenItemsStartPosition;

            for (int i = 0; i < _screenItems.Length; i++) {
                ScreenTemplate.IScreenItemTemplate itemTemplate = template.ScreenItems[i];
                _screenItemIds[i] = itemTemplate.Id;

                switch (itemTemplate.Type) {
                    case ScreenTemplate.ScreenItemTemplateType.Command:
                        _screenItems[i] = new CommandScreenItem(this, (ScreenTemplate.CommandTemplate) itemTemplate, position);
                        break;
                    case ScreenTemplate.ScreenItemTemplateType.Numeric:
                        _screenItems[i] = new NumericScreenItem(this, (ScreenTemplate.NumericTemplate) itemTemplate, position);
                        break;
                    case ScreenTemplate.ScreenItemTemplateType.ScrollableList:
                        _screenItems[i] = new ScrollableListScreenItem(this, (ScreenTemplate.AbstractListTemplate) itemTemplate, position);
                        break;
                    case ScreenTemplate.ScreenItemTemplateType.CommandList:
                        _screenItems[i] = new CommandListScreenItem(this, (ScreenTemplate.AbstractListTemplate) itemTemplate, position);
                        break;
                    default:
                        _screenItems[i] = new BreakScreenItem();
                        position += ((ScreenTemplate.BreakTemplate) itemTemplate).Offset;
                        continue;
                }

                if (itemTemplate.IsDefaultScreenItem || _focusedItemIndex < 0) {
                    _focusedItemIndex = i;
                }

                position += template.SuccessiveScreenItemOffset;
            }
        }

        public int GetValue(int screenItemId) {
            return _screenItems[IndexOf(screenItemId)].Value;
        }

        public void SetValue(int screenItemId, int value) {
            _screenItems[IndexOf(screenItemId)].Value = value;
        }

        public void SetEnabled(int screenItemId, bool enabled) {
            int index = IndexOf(screenItemId);
            IScreenItem screenItem = _screenItems[index];

            if (screenItem.Enabled != enabled) {
                screenItem.Enabled = enabled;

                if (_visible) {
                    screenItem.Hide();
                    screenItem.Show(index == _focusedItemIndex);
                }

                if (!enabled && index == _focusedItemIndex) {
                    int next = FindFocusable(index, 1);
                    Focus(next >= 0 ? next : FindFocusable(index, -1));
                }
            }
        }

        public void Show() {
            if (!_visible) {
                for (int i = 0; i < _backgrounds.Length; i++) {
                    _backgrounds[i] = _scene.Add(_template.Backgrounds[i], Depth);
                }

                if (_focusedItemIndex >= 0 && !_screenItems[_focusedItemIndex].Enabled) {
                    _focusedItemIndex = FindFocusable(_focusedItemIndex, 1);
                }

                for (int i = 0; i < _screenItems.Length; i++) {
                    _screenItems[i].Show(i == _focusedItemIndex);
                }

                _visible = true;
            }
        }

        public void Hide() {
            if (_visible) {
                foreach (Renderable background in _backgrounds) {
                    background.Dispose();
                }

                foreach (IScreenItem screenItem in _screenItems) {
                    screenItem.Hide();
                }

                _visible = false;
            }
        }

        public void Update(GamePadInputSource input, float elapsedSeconds) {
            if (!_visible) {
                return;
            }

            if (input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Back)) {
                _audio.Play(_template.SoundEffects.ScreenCancelled);

                if (Cancelled != null) {
                    Cancelled(this, EventArgs.Empty);
                }
            } else if (input.IsUpPressed) {
                int index = FindFocusable(_focusedItemIndex, -1);

                if (index >= 0) {
                    Focus(index);
                    _audio.Play(_template.SoundEffects.NavigatePreviousItem);
                }
            } else if (input.IsDownPressed) {
                int index = FindFocusable(_focusedItemIndex, 1);

                if (index >= 0) {
                    Focus(index);
                    _audio.Play(_template.SoundEffects.NavigateNextItem);
                }
            } else if (_focusedItemIndex >= 0) {
                IScreenItem screenItem = _screenItems[_focusedItemIndex];
                int id = _screenItemIds[_focusedItemIndex];
                int oldValue = screenItem.Value;
                bool commandIssued = false;

                if (input.IsLeftPressed) {
                    screenItem.Prev();
                } else if (input.IsRightPressed) {
                    screenItem.Next();
                } else if (input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.Start)) {
                    commandIssued = screenItem.Click();
                }

                if (screenItem.Value != oldValue && ScreenItemValueChanged != null) {
                    ScreenItemValueChanged(this, new ScreenItemValueChangedEventArgs(id, oldValue, screenItem.Value));
                }

                if (commandIssued) {
                    _audio.Play(_template.SoundEffects.CommandIssued);

                    if (CommandIssued != null) {
                        CommandIssued(this, new CommandIssuedEventArgs(id));
                    }
                }
            }
        }

        private int IndexOf(int screenItemId) {
            return Array.IndexOf(_screenItemIds, screenItemId);
        }

        private int FindFocusable(int start, int step) {
            for (int i = start + step; i >= 0 && i < _screenItems.Length; i += step) {
                if (_screenItems[i].IsFocusable && _screenItems[i].Enabled) {
                    return i;
                }
            }

            return -1;
        }

        private void Focus(int index) {
            if (_visible && _focusedItemIndex >= 0) {
                _screenItems[_focusedItemIndex].Hide();
                _screenItems[_focusedItemIndex].Show(false);
            }

            _focusedItemIndex = index;

            if (_visible && index >= 0) {
                _screenItems[index].Hide();
                _screenItems[index].Show(true);
            }
        }

        private sealed class BreakScreenItem : Screen.IScreenItem {
            void Screen.IScreenItem.Show(bool hasFocus) {
            }

            void Screen.IScreenItem.Hide() {
            }

            bool Screen.IScreenItem.IsFocusable {
                get {
                    return false;
                }
            }

            void Screen.IScreenItem.Next() {
            }

            void Screen.IScreenItem.Prev() {
            }

            bool Screen.IScreenItem.Click() {
                return false;
            }

            int Screen.IScreenItem.Value {
                get {
                    return 0;
                }
                set {
                }
            }

            bool Screen.IScreenItem.Enabled {
                get {
                    return false;
                }
                set {
                }
            }
        }

        private interface IScreenItem {
            bool IsFocusable { get; }

            void Show(bool hasFocus);

            void Hide();

            void Next();

            void Prev();

            bool Click();

            int Value { get; set; }
            bool Enabled { get; set; }
        }
    }
}
