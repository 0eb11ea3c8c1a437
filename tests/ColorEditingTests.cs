using System;
using Puzzles;
using UnityEngine;
using Utilities;
using Xunit;

namespace Tests
{
    // the rules under the colour theme editor: undo and redo, the walk round the editable colours, and HSV conversions
    public class ColorEditingTests
    {
        // sets a shared int and returns the action that sets it back; like the editor's actions, it gives way to a newer action that does the same
        private sealed class SetValue : UndoRedoHistoryAction
        {
            private readonly int[] shared;
            private readonly int value;

            public SetValue(int[] shared, int value)
            {
                this.shared = shared;
                this.value = value;
            }

            public UndoRedoHistoryAction PerformAction()
            {
                SetValue inverse = new SetValue(shared, shared[0]);
                shared[0] = value;
                return inverse;
            }

            public bool OverridesAction(UndoRedoHistoryAction newAction)
            {
                return newAction is SetValue other && other.shared == shared && other.value == value;
            }
        }

        // makes an edit of the shared int and registers the action that undoes it
        private static void Edit(UndoRedoStack stack, int[] shared, int value)
        {
            stack.RegisterAction(new SetValue(shared, shared[0]));
            shared[0] = value;
        }

        private static HSV32 Hsv(short h, byte s, byte v, byte a = 255)
        {
            return new HSV32(h, s, v, a);
        }

        [Fact]
        public void UndoAndRedoStepBackAndForthThroughTheEdits()
        {
            UndoRedoStack stack = new UndoRedoStack();
            int[] shared = { 0 };
            Assert.False(stack.CanUndo);
            Assert.False(stack.CanRedo);

            Edit(stack, shared, 1);
            Edit(stack, shared, 2);
            Assert.True(stack.CanUndo);
            Assert.False(stack.CanRedo);

            stack.Undo();
            Assert.Equal(1, shared[0]);
            Assert.True(stack.CanRedo);
            stack.Undo();
            Assert.Equal(0, shared[0]);
            Assert.False(stack.CanUndo);
            stack.Undo();
            Assert.Equal(0, shared[0]);

            stack.Redo();
            Assert.Equal(1, shared[0]);
            stack.Redo();
            Assert.Equal(2, shared[0]);
            Assert.False(stack.CanRedo);
            stack.Redo();
            Assert.Equal(2, shared[0]);

            stack.Undo();
            Assert.Equal(1, shared[0]);
        }

        [Fact]
        public void NewEditDiscardsTheRedoHistory()
        {
            UndoRedoStack stack = new UndoRedoStack();
            int[] shared = { 0 };
            Edit(stack, shared, 1);
            Edit(stack, shared, 2);
            stack.Undo();

            Edit(stack, shared, 3);
            Assert.False(stack.CanRedo);
            stack.Undo();
            Assert.Equal(1, shared[0]);
            stack.Undo();
            Assert.Equal(0, shared[0]);
            Assert.False(stack.CanUndo);
        }

        [Fact]
        public void ActionThatTheLatestOverridesTakesItsPlace()
        {
            UndoRedoStack stack = new UndoRedoStack();
            int[] shared = { 0 };
            Edit(stack, shared, 1);
            Edit(stack, shared, 2);
            stack.Undo();

            SetValue again = new SetValue(shared, 0);
            stack.RegisterAction(again);
            Assert.Same(again, stack.PeekUndo());
            Assert.False(stack.CanRedo);

            stack.Undo();
            Assert.Equal(0, shared[0]);
            Assert.False(stack.CanUndo);
        }

        [Fact]
        public void ColorWalkGoesRoundBackgroundUIAndRootsBothWays()
        {
            EditableColor[] forward = { EditableColor.Background, EditableColor.UI, (EditableColor)0, (EditableColor)1, (EditableColor)2, EditableColor.Background };
            for (int i = 0; i + 1 < forward.Length; i++)
            {
                Assert.Equal(forward[i + 1], forward[i].AdvanceEditableColor(3, true));
                Assert.Equal(forward[i], forward[i + 1].AdvanceEditableColor(3, false));
            }
        }

        [Fact]
        public void KnownColoursConvertToExpectedHueSaturationAndValue()
        {
            Assert.Equal(Hsv(0, 255, 255), (HSV32)new Color32(255, 0, 0, 255));
            Assert.Equal(Hsv(120, 255, 255), (HSV32)new Color32(0, 255, 0, 255));
            Assert.Equal(Hsv(240, 255, 255), (HSV32)new Color32(0, 0, 255, 255));
            Assert.Equal(Hsv(0, 0, 255), (HSV32)new Color32(255, 255, 255, 255));
            Assert.Equal(Hsv(0, 0, 0), (HSV32)new Color32(0, 0, 0, 255));
            Assert.Equal(Hsv(0, 0, 128), (HSV32)new Color32(128, 128, 128, 255));
            Assert.Equal(Hsv(0, 43, 36), (HSV32)new Color32(36, 30, 30, 255));
            Assert.Equal(Hsv(30, 255, 255, 128), (HSV32)new Color32(255, 128, 0, 128));
            // a hue just under 360 degrees rounds round to 0
            Assert.Equal(Hsv(0, 255, 255), (HSV32)new Color32(255, 0, 1, 255));

            HSV cyan = new Color(0f, 1f, 1f, 0.25f);
            Assert.Equal(180f, cyan.H, 3);
            Assert.Equal(1f, cyan.S, 3);
            Assert.Equal(1f, cyan.V, 3);
            Assert.Equal(0.25f, cyan.A, 3);
        }

        [Fact]
        public void Color32ComesBackFromHSV32WithinTwoPerChannel()
        {
            Color32[] colours =
            {
                new Color32(36, 30, 30, 255), new Color32(200, 120, 40, 255), new Color32(10, 200, 180, 128),
                new Color32(90, 30, 220, 64), new Color32(255, 255, 0, 0), new Color32(1, 2, 3, 4),
            };
            foreach (Color32 colour in colours)
            {
                Color32 back = (HSV32)colour;
                Assert.InRange(Math.Abs(back.r - colour.r), 0, 2);
                Assert.InRange(Math.Abs(back.g - colour.g), 0, 2);
                Assert.InRange(Math.Abs(back.b - colour.b), 0, 2);
                Assert.Equal(colour.a, back.a);
            }
        }

        [Fact]
        public void HSV32EqualityComparesEveryComponent()
        {
            HSV32 colour = Hsv(200, 100, 50, 25);
            Assert.True(colour == Hsv(200, 100, 50, 25));
            Assert.False(colour != Hsv(200, 100, 50, 25));
            Assert.True(colour.Equals((object)Hsv(200, 100, 50, 25)));
            Assert.Equal(colour.GetHashCode(), Hsv(200, 100, 50, 25).GetHashCode());

            foreach (HSV32 other in new[] { Hsv(201, 100, 50, 25), Hsv(200, 101, 50, 25), Hsv(200, 100, 51, 25), Hsv(200, 100, 50, 26) })
            {
                Assert.True(colour != other);
                Assert.False(colour == other);
            }
        }
    }
}
