/*
 * A vertical list menu drawn as scene renderables and driven by one game pad. Show creates the
 * backgrounds, then an unselected and a selected renderable for each item; Select toggles which
 * one of each pair is visible, and Hide disposes them all. Update turns button presses into moves,
 * choices, cancels and an optional confirmation prompt, plays the template's sounds, and raises
 * SelectionMade or SelectionCancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game;
using NinjaCrash.Templates;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Gui {
    public sealed partial class Menu {
        private readonly Audio _audio;
        private int _selectedIndex;
        private bool _visible;

        /// <summary>
        /// The template id of the current item.
        /// </summary>
        public int SelectedId => _template.MenuItems[_selectedIndex].Id;

        public int SelectedIndex {
            get {
                return _selectedIndex;
            }
        }

        public bool Visible {
            get {
                return _visible;
            }
        }

        public void Show() {
            // Repeated calls do nothing, and the selected index survives Hide and Show.
            if (!_visible) {
                ShowImpl();
                _visible = true;
            }
        }

        public void Hide() {
            if (_visible) {
                HideImpl();

                // An open confirmation prompt closes together with the menu.
                if (_confirmationPrompt != null) {
                    _confirmationPrompt.Dispose();
                    _confirmationPrompt = null;
                }

                _visible = false;
            }
        }

        private readonly Scene _scene;
        private readonly MenuTemplate _template;
        private readonly List<Renderable> _renderables = new List<Renderable>();
        private Renderable _confirmationPrompt;

        public event EventHandler<Menu, EventArgs> SelectionMade, SelectionCancelled;

        public Menu(ContentManager content, Scene scene, Audio audio, MenuTemplate template) {
            _scene = scene;
            _audio = audio;
            _template = template;
        }

        public void Update(GamePadInputSource input, float elapsedSeconds) {
            if (!_visible) {
                return;
            }
            bool choose = input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.Start);
            // When choose and cancel are pressed together, choose wins.
            bool cancel = !choose && (input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Back));
            MenuTemplate.SoundEffectsParameters sounds = _template.SoundEffects;
            MenuTemplate.MenuItemTemplate item = _template.MenuItems[_selectedIndex];
            // The cancel sound plays whenever cancel is pressed, including when it only closes a
            // prompt.
            if (cancel) {
                _audio.Play(sounds.SelectionCancelled);
            }
            // While a prompt is open, A or Start confirms and B or Back closes it; no navigation
            // happens.
            if (_confirmationPrompt != null) {
                if (choose || cancel) {
                    _confirmationPrompt.Dispose();
                    _confirmationPrompt = null;
                }
                if (choose) {
                    Choose();
                }
            } else if (choose && item.ConfirmationPrompt != null) {
                // The first press only shows the prompt; the item is chosen on the second press.
                _audio.Play(sounds.MenuItemChosen);
                _confirmationPrompt = _scene.Add(item.ConfirmationPrompt, SceneDepth.HUD);
            } else if (choose) {
                Choose();
            } else if (cancel) {
                SelectionCancelled?.Invoke(this, EventArgs.Empty);
            } else if (input.IsUpPressed && _selectedIndex > 0) {
                // There is no wrap-around: Up on the first item and Down on the last do nothing.
                Select(_selectedIndex - 1);
                _audio.Play(sounds.NavigatePrevious);
            } else if (input.IsDownPressed && _selectedIndex < _template.MenuItems.Length - 1) {
                Select(_selectedIndex + 1);
                _audio.Play(sounds.NavigateNext);
            }
        }

        private void Choose() {
            // An item's own SelectionSound overrides the default chosen sound.
            _audio.Play(_template.MenuItems[_selectedIndex].SelectionSound ?? _template.SoundEffects.MenuItemChosen);
            SelectionMade?.Invoke(this, EventArgs.Empty);
        }

        // After the backgrounds: each item's unselected, then selected renderable.
        private void Select(int index) {
            _selectedIndex = index;
            for (int i = 0; i < _template.MenuItems.Length; i++) {
                // Example: with two backgrounds, item 1's pair is at indices 4 and 5.
                _renderables[_template.Backgrounds.Length + 2 * i].Visible = i != index;
                _renderables[_template.Backgrounds.Length + 2 * i + 1].Visible = i == index;
            }
        }

        private void ShowImpl() {
            _renderables.AddRange(_template.Backgrounds.Select(b => _scene.Add(b, SceneDepth.HUD)));
            for (int i = 0; i < _template.MenuItems.Length; i++) {
                foreach (var item in new[] { _template.MenuItems[i].Unselected, _template.MenuItems[i].Selected }) {
                    Renderable renderable = _scene.Add(item, SceneDepth.HUD);
                    _renderables.Add(renderable);
                    // Both renderables of an item share one position: the start position plus i
                    // times the item offset.
                    renderable.Position = _template.MenuItemsStartPosition + i * _template.SuccessiveMenuItemOffset;
                }
            }
            // Applies the kept selection to the new renderables.
            Select(_selectedIndex);
        }

        private void HideImpl() {
            _renderables.ForEach(r => r.Dispose());
            _renderables.Clear();
        }
    }
}
