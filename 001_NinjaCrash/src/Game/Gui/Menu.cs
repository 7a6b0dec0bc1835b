using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using NinjaCrash.Game;
using NinjaCrash.Templates;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Gui {
    public sealed partial class Menu {
        private readonly Audio _audio;
        private int _selectedIndex;
        private bool _visible;

        public int SelectedId { get { return _template.MenuItems[_selectedIndex].Id; } }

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
            if (!_visible) {
                ShowImpl();
                _visible = true;
            }
        }

        public void Hide() {
            if (_visible) {
                HideImpl();

                if (_confirmationPrompt != null) {
                    _confirmationPrompt.Dispose();
                    _confirmationPrompt = null;
                }

                _visible = false;
            }
        }

        private const SceneDepth Depth = SceneDepth.HUD;

        private readonly Scene _scene;
        private readonly MenuTemplate _template;
        private readonly Renderable[] _backgrounds;
        private readonly Renderable[] _unselectedItems;
        private readonly Renderable[] _selectedItems;
        private Renderable _confirmationPrompt;

        public event EventHandler<Menu, EventArgs> SelectionMade;
        public event EventHandler<Menu, EventArgs> SelectionCancelled;

        public Menu(ContentManager content, Scene scene, Audio audio, MenuTemplate template) {
            _scene = scene;
            _audio = audio;
            _template = template;
            _backgrounds = new Renderable[template.Backgrounds.Length];
            _unselectedItems = new Renderable[template.MenuItems.Length];
            _selectedItems = new Renderable[template.MenuItems.Length];
        }

        public void Update(GamePadInputSource input, float elapsedSeconds) {
            if (!_visible) {
                return;
            }

            bool choose = input.IsButtonPressed(Buttons.A) || input.IsButtonPressed(Buttons.Start);
            bool cancel = input.IsButtonPressed(Buttons.B) || input.IsButtonPressed(Buttons.Back);

            if (_confirmationPrompt != null) {
                if (choose || cancel) {
                    _confirmationPrompt.Dispose();
                    _confirmationPrompt = null;

                    if (choose) {
                        Choose();
                    } else {
                        _audio.Play(_template.SoundEffects.SelectionCancelled);
                    }
                }
            } else if (choose) {
                IRenderableTemplate prompt = _template.MenuItems[_selectedIndex].ConfirmationPrompt;

                if (prompt != null) {
                    _audio.Play(_template.SoundEffects.MenuItemChosen);
                    _confirmationPrompt = _scene.Add(prompt, Depth);
                } else {
                    Choose();
                }
            } else if (cancel) {
                _audio.Play(_template.SoundEffects.SelectionCancelled);

                if (SelectionCancelled != null) {
                    SelectionCancelled(this, EventArgs.Empty);
                }
            } else if (input.IsUpPressed && _selectedIndex > 0) {
                Select(_selectedIndex - 1);
                _audio.Play(_template.SoundEffects.NavigatePrevious);
            } else if (input.IsDownPressed && _selectedIndex < _template.MenuItems.Length - 1) {
                Select(_selectedIndex + 1);
                _audio.Play(_template.SoundEffects.NavigateNext);
            }
        }

        private void Choose() {
            SoundEffectTemplate sound = _template.MenuItems[_selectedIndex].SelectionSound;
            _audio.Play(sound ?? _template.SoundEffects.MenuItemChosen);

            if (SelectionMade != null) {
                SelectionMade(this, EventArgs.Empty);
            }
        }

        private void Select(int index) {
            _selectedIndex = index;

            for (int i = 0; i < _selectedItems.Length; i++) {
                _selectedItems[i].Visible = i == index;
                _unselectedItems[i].Visible = i != index;
            }
        }

        private void ShowImpl() {
            for (int i = 0; i < _backgrounds.Length; i++) {
                _backgrounds[i] = _scene.Add(_template.Backgrounds[i], Depth);
            }

            Vector2 position = _template.MenuItemsStartPosition;

            for (int i = 0; i < _template.MenuItems.Length; i++) {
                _unselectedItems[i] = _scene.Add(_template.MenuItems[i].Unselected, Depth);
                _unselectedItems[i].Position = position;
                _selectedItems[i] = _scene.Add(_template.MenuItems[i].Selected, Depth);
                _selectedItems[i].Position = position;
                position += _template.SuccessiveMenuItemOffset;
            }

            Select(_selectedIndex);
        }

        private void HideImpl() {
            foreach (Renderable renderable in _backgrounds) {
                renderable.Dispose();
            }

            for (int i = 0; i < _selectedItems.Length; i++) {
                _selectedItems[i].Dispose();
                _unselectedItems[i].Dispose();
            }
        }
    }
}
