/*
 * A settings-style screen of mixed items, built once from a template and drawn on the HUD:
 * commands, numeric values, scrollable lists, command lists and spacing breaks. The constructor
 * lays the items out top to bottom and picks the item that starts with focus. Show and Hide create
 * and remove the renderables. Update moves focus with up and down, skipping items that cannot take
 * focus, and passes left, right, and A or Start to the focused item. Changes reach the caller
 * through ScreenItemValueChanged, CommandIssued and Cancelled, and item values can be read or set
 * by id.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NinjaCrash;
using NinjaCrash.Game;
using NinjaCrash.Game.Gui;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Video;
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
        private readonly List<Renderable> _backgrounds = new List<Renderable>();

        public event EventHandler<Screen, CommandIssuedEventArgs> CommandIssued;
        public event EventHandler<Screen, ScreenItemValueChangedEventArgs> ScreenItemValueChanged;
        public event EventHandler<Screen, EventArgs> Cancelled;

        public Screen(ContentManager content, Scene scene, Audio audio, ScreenTemplate template) {
            _scene = scene;
            _audio = audio;
            _template = template;
            _screenItems = new IScreenItem[template.ScreenItems.Length];
            // −1 means no focusable item has been seen yet.
            _focusedItemIndex = -1;
            Vector2 position = template.ScreenItemsStartPosition;
            for (int i = 0; i < _screenItems.Length; i++) {
                ScreenTemplate.IScreenItemTemplate itemTemplate = template.ScreenItems[i];
                // Any template type not matched above becomes a BreakScreenItem, which never takes
                // focus.
                _screenItems[i] = itemTemplate switch {
                    ScreenTemplate.CommandTemplate command => new CommandScreenItem(this, command, position),
                    ScreenTemplate.NumericTemplate numeric => new NumericScreenItem(this, numeric, position),
                    ScreenTemplate.ScrollableListTemplate list => new ScrollableListScreenItem(this, list, position),
                    ScreenTemplate.CommandListTemplate list => new CommandListScreenItem(this, list, position),
                    _ => new BreakScreenItem()
                };
                // Breaks advance the layout by their own offset instead of the regular one, and
                // never take focus.
                if (itemTemplate is ScreenTemplate.BreakTemplate breakTemplate) {
                    position += breakTemplate.Offset;
                    continue;
                }
                // The first item seen takes focus unless a later one is marked as default. With
                // several defaults, the last one wins.
                if (itemTemplate.IsDefaultScreenItem || _focusedItemIndex < 0) {
                    _focusedItemIndex = i;
                }
                position += template.SuccessiveScreenItemOffset;
            }
        }

        /// <summary>
        /// An id not in the template makes FindIndex return −1, and the array access then throws.
        /// </summary>
        public int GetValue(int screenItemId) => Item(screenItemId).Value;

        public void SetValue(int screenItemId, int value) => Item(screenItemId).Value = value;

        public void Show() {
            if (!_visible) {
                _backgrounds.AddRange(_template.Backgrounds.Select(b => _scene.Add(b, Depth)));
                for (int i = 0; i < _screenItems.Length; i++) {
                    // Only the focused item is shown with focus.
                    _screenItems[i].Show(i == _focusedItemIndex);
                }
                _visible = true;
            }
        }

        public void Hide() {
            if (_visible) {
                _backgrounds.ForEach(b => b.Dispose());
                _backgrounds.Clear();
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
            // If Up and Down are both pressed, Up wins.
            int step = input.IsUpPressed ? -1 : input.IsDownPressed ? 1 : 0;
            // Cancel takes priority over navigation and item input in the same frame.
            if (input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Back)) {
                _audio.Play(_template.SoundEffects.ScreenCancelled);
                Cancelled?.Invoke(this, EventArgs.Empty);
            } else if (step != 0) {
                int index = _focusedItemIndex + step;
                // Walks past items that cannot take focus. For example, moving down from index 2
                // past a break at 3 lands on 4.
                while (index >= 0 && index < _screenItems.Length && !_screenItems[index].IsFocusable) {
                    index += step;
                }
                // Past either end the focus stays where it is, and no sound plays.
                if (index >= 0 && index < _screenItems.Length) {
                    // Re-shows the old item without focus, then the new one with focus.
                    Refocus(false);
                    _focusedItemIndex = index;
                    Refocus(true);
                    _audio.Play(step < 0 ? _template.SoundEffects.NavigatePreviousItem : _template.SoundEffects.NavigateNextItem);
                }
            } else if (_focusedItemIndex >= 0) {
                IScreenItem screenItem = _screenItems[_focusedItemIndex];
                int id = _template.ScreenItems[_focusedItemIndex].Id;
                // Captured before handling input, so a change made by Prev, Next or Click is
                // detected.
                int oldValue = screenItem.Value;
                bool commandIssued = false;
                if (input.IsLeftPressed) {
                    screenItem.Prev();
                } else if (input.IsRightPressed) {
                    screenItem.Next();
                } else if (input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.Start)) {
                    // Only Click can issue a command, and its return value says whether it did.
                    commandIssued = screenItem.Click();
                }
                // When both happen, the value event fires before the command event.
                if (screenItem.Value != oldValue) {
                    ScreenItemValueChanged?.Invoke(this, new ScreenItemValueChangedEventArgs(id, oldValue, screenItem.Value));
                }
                if (commandIssued) {
                    _audio.Play(_template.SoundEffects.CommandIssued);
                    CommandIssued?.Invoke(this, new CommandIssuedEventArgs(id));
                }
            }
        }

        private IScreenItem Item(int screenItemId) => _screenItems[Array.FindIndex(_template.ScreenItems, item => item.Id == screenItemId)];

        /// <summary>
        /// An item changes how it shows focus by being hidden and shown again.
        /// </summary>
        private void Refocus(bool hasFocus) {
            _screenItems[_focusedItemIndex].Hide();
            _screenItems[_focusedItemIndex].Show(hasFocus);
        }

        /// <summary>
        /// A placeholder for spacing: it draws nothing, cannot take focus, and ignores input and
        /// values.
        /// </summary>
        private sealed class BreakScreenItem : IScreenItem {
            void IScreenItem.Show(bool hasFocus) {
            }

            void IScreenItem.Hide() {
            }

            bool IScreenItem.IsFocusable {
                get {
                    return false;
                }
            }

            void IScreenItem.Next() {
            }

            void IScreenItem.Prev() {
            }

            bool IScreenItem.Click() {
                return false;
            }

            int IScreenItem.Value {
                get {
                    return 0;
                }
                set {
                }
            }

            bool IScreenItem.Enabled {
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
