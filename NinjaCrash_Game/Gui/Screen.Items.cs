/*
 * Item types a Screen can hold. The focusable base shows a focused or unfocused label plus
 * whatever its subclass draws, and routes the interface's Next, Prev and Click to subclass hooks.
 * Numeric items draw their value as digit images within a range. List items show one entry and
 * wrap when cycled. Scrollable lists advance on Click. Command lists and plain commands ignore
 * Next and Prev. Click returns true for the base, command list and command items, and false for
 * numeric and scrollable items.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Circus;
using NinjaCrash.Templates.Video;
using NinjaCrash.Video;
using ScreenTemplate = NinjaCrash.Templates.ScreenTemplate;

namespace NinjaCrash.Game.Gui
{
    public sealed partial class Screen
    {
        #region ScreenItems

        private abstract partial class AbstractFocusableScreenItem<T> : IScreenItem 
            where T : ScreenTemplate.AbstractScreenItemTemplate
        {
            bool IScreenItem.IsFocusable { get { return true; } }

            protected readonly Screen _screen;
            protected readonly T _template;
            protected bool _visible;
            private readonly Vector2 _position;
            private Renderable _label;

            protected AbstractFocusableScreenItem(Screen screen, T template, Vector2 position)
            {
                _screen = screen;
                _template = template;
                _position = position;
            }

            public bool Enabled { get; set; } = true;
            public abstract int Value { get; set; }

            void IScreenItem.Show(bool hasFocus)
            {
                // The label depends on focus when shown, so a change of focus needs Hide and Show
                // again.
                _label = Add(hasFocus ? _template.Focused : _template.NotFocused, Vector2.Zero);
                ShowImpl();
                // Value setters use _visible to redraw only while shown.
                _visible = true;
            }

            void IScreenItem.Hide()
            {
                _label.Dispose();
                HideImpl();
                _visible = false;
            }

            void IScreenItem.Next() { Next(); }
            void IScreenItem.Prev() { Prev(); }
            bool IScreenItem.Click() { return Click(); }
            protected virtual bool Click() { return true; }
            protected abstract void ShowImpl();
            protected abstract void HideImpl();
            protected abstract void Next();
            protected abstract void Prev();

            protected Renderable Add(IRenderableTemplate template, Vector2 offset)
            {
                // Added to the owning screen's scene at the item's Depth, offset from the item's
                // position.
                Renderable renderable = _screen._scene.Add(template, Depth);
                renderable.Position = _position + offset;
                return renderable;
            }
        }

        private sealed partial class NumericScreenItem : AbstractFocusableScreenItem<ScreenTemplate.NumericTemplate>
        {
            private readonly List<Renderable> _digits = new List<Renderable>();
            private int _value;

            public NumericScreenItem(Screen screen, ScreenTemplate.NumericTemplate template, Vector2 position)
                : base(screen, template, position)
            {
                _value = template.DefaultValue;
            }

            protected override void ShowImpl()
            {
                Vector2 offset = _template.FirstDigitOffset;
                // Digits are drawn left to right. A '1' uses its own, narrower spacing. For
                // example, 10 puts '0' one after-one offset past '1'.
                foreach (char c in _value.ToString())
                {
                    _digits.Add(Add(_template.Digits[c - '0'], offset));
                    offset += c == '1' ? _template.SuccessiveDigitOffsetAfterOne : _template.SuccessiveDigitOffsetAfterOther;
                }
            }

            protected override void HideImpl()
            {
                _digits.ForEach(d => d.Dispose());
                _digits.Clear();
            }

            /// <summary>
            /// Stops at the maximum rather than wrapping.
            /// </summary>
            protected override void Next() { Value = Math.Min(_value + 1, _template.MaximumValue); }
            protected override void Prev() { Value = Math.Max(_value - 1, _template.MinimumValue); }

            /// <summary>
            /// Clicking a number steps it up.
            /// </summary>
            protected override bool Click()
            {
                Next();
                return false;
            }

            public override int Value
            {
                get { return _value; }
                set
                {
                    // While visible, the digits are redrawn for the new value.
                    if (_visible)
                    {
                        HideImpl();
                        _value = value;
                        ShowImpl();
                    }
                    else
                    {
                        _value = value;
                    }
                }
            }
        }

        private abstract partial class AbstractListScreenItem : AbstractFocusableScreenItem<ScreenTemplate.AbstractListTemplate>
        {
            protected override void HideImpl() { _selected.Dispose(); }

            private Renderable _selected;
            private int _selectedIndex;

            protected AbstractListScreenItem(Screen screen, ScreenTemplate.AbstractListTemplate template, Vector2 position)
                : base(screen, template, position)
            {
            }

            protected override void ShowImpl()
            {
                _selected = Add(_template.ListItems[_selectedIndex].Renderable, _template.ListItemsOffset);
            }

            /// <summary>
            /// Wraps around. For example, with 3 entries Next from 2 gives 0 and Prev from 0 gives
            /// 2.
            /// </summary>
            protected override void Next() { Select((_selectedIndex + 1) % _template.ListItems.Length); }
            protected override void Prev() { Select((_selectedIndex + _template.ListItems.Length - 1) % _template.ListItems.Length); }

            public override int Value
            {
                get { return _template.ListItems[_selectedIndex].Id; }
                set
                {
                    // Values are entry ids, not positions; an unknown id leaves the selection
                    // unchanged.
                    int index = Array.FindIndex(_template.ListItems, item => item.Id == value);
                    if (index >= 0)
                        Select(index);
                }
            }

            private void Select(int index)
            {
                _selectedIndex = index;
                if (_visible)
                {
                    HideImpl();
                    ShowImpl();
                }
            }
        }

        private sealed partial class ScrollableListScreenItem : AbstractListScreenItem
        {
            public ScrollableListScreenItem(Screen screen, ScreenTemplate.AbstractListTemplate template, Vector2 position)
                : base(screen, template, position)
            {
            }

            protected override bool Click()
            {
                Next();
                return false;
            }
        }

        private sealed partial class CommandListScreenItem : AbstractListScreenItem
        {
            public CommandListScreenItem(Screen screen, ScreenTemplate.AbstractListTemplate template, Vector2 position)
                : base(screen, template, position)
            {
            }

            /// <summary>
            /// A command list keeps its entry fixed.
            /// </summary>
            protected override void Prev() { }
            protected override void Next() { }
        }

        private sealed partial class CommandScreenItem : AbstractFocusableScreenItem<ScreenTemplate.CommandTemplate>
        {
            public CommandScreenItem(Screen screen, ScreenTemplate.CommandTemplate template, Vector2 position)
                : base(screen, template, position)
            {
            }

            protected override void ShowImpl() { }
            protected override void HideImpl() { }
            protected override void Next() { }
            protected override void Prev() { }
            /// <summary>
            /// Commands carry no value.
            /// </summary>
            public override int Value { get { return 0; } set { } }
        }

        #endregion
    }
}
