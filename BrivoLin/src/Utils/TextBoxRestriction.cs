/*
 * Attached properties that limit which characters a TextBox accepts. RestrictValidChars lists the
 * allowed characters and UnrestrictedText holds the last accepted text, which is also written into
 * the box whenever it is set. On each text change the inserted characters are checked, and if any
 * is not allowed the box returns to the last accepted text.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BrivoLin.Utils
{
    public class TextBoxRestriction : DependencyObject
    {
        public static readonly DependencyProperty RestrictValidCharsProperty =
            DependencyProperty.RegisterAttached("RestrictValidChars", typeof(string), typeof(TextBoxRestriction), new PropertyMetadata(string.Empty, OnRestrictValidCharsChanged));

        public static readonly DependencyProperty UnrestrictedTextProperty =
            DependencyProperty.RegisterAttached("UnrestrictedText", typeof(string), typeof(TextBoxRestriction), new PropertyMetadata(string.Empty, OnUnrestrictedTextChanged));


        public static string GetRestrictValidChars(DependencyObject obj) { return (string)obj.GetValue(RestrictValidCharsProperty); }
        public static void SetRestrictValidChars(DependencyObject obj, string value) { obj.SetValue(RestrictValidCharsProperty, value); }
        public static string GetUnrestrictedText(DependencyObject obj) { return (string)obj.GetValue(UnrestrictedTextProperty); }
        public static void SetUnrestrictedText(DependencyObject obj, string value) { obj.SetValue(UnrestrictedTextProperty, value); }

        private static void OnUnrestrictedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (TextBox)d;
            box.Text = (string)e.NewValue;
        }

        private static void OnRestrictValidCharsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (TextBox)d;
            // The handler is attached each time RestrictValidChars changes, and it reads both
            // values on every text change.
            box.TextChanged += delegate(object obj2, TextChangedEventArgs changeEvent)
            {
                var unrestrictedText = GetUnrestrictedText(box);
                var allowedChars = GetRestrictValidChars(box);
                // The revert below raises TextChanged again; by then Text equals UnrestrictedText,
                // so the nested call does nothing.
                if (box.Text != unrestrictedText && allowedChars != null)
                {
                    foreach (var change in changeEvent.Changes)
                    {
                        // Only inserted text is checked, so deletions always pass. With allowed
                        // characters 0123456789 and text 12, typing a at offset 2 restores 12 and
                        // puts the caret at 2.
                        if (change.AddedLength > 0)
                            if (box.Text.Substring(change.Offset, change.AddedLength).Any(ch => !allowedChars.Contains(ch)))
                            {
                                box.Text = unrestrictedText;
                                box.CaretIndex = change.Offset;
                            }
                    }
                    // Setting this also assigns the same text back to the box through
                    // OnUnrestrictedTextChanged.
                    SetUnrestrictedText(box, box.Text);
                }
            };
        }
    }
}
