using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace SetupWPF.Component
{
    public static class MultiStyleParcer
    {
        private static ICommand _clickCommand;

        private struct Properties
        {
            public string Text;
            public string Foreground;
            public string Background;
            public string FontSize;
            public string FontWeight;
            public string TextDecorations;
            public string MouseClick;
        }

        private enum PropertyName
        {
            Text,
            Foreground,
            Background,
            FontSize,
            FontWeight,
            TextDecorations,
            MouseClick
        }

        public static bool TryParse(string text, TextBlock textBlock, ICommand command)
        {
            textBlock.Inlines.Clear();
            if (string.IsNullOrEmpty(text))
                return false;

            const string regexStr = @"<Run.*?/>";
            var match = Regex.Match(text, regexStr);
            var props = new Properties();
            var tempStr = text;
            while (match.Success)
            {
                var substr = match.Value;
                props.Foreground= GetPropertyValue(PropertyName.Foreground, substr);
                props.Background= GetPropertyValue(PropertyName.Background, substr);
                props.FontSize= GetPropertyValue(PropertyName.FontSize, substr);
                props.FontWeight= GetPropertyValue(PropertyName.FontWeight, substr);
                props.Text= GetPropertyValue(PropertyName.Text, substr);
                props.TextDecorations = GetPropertyValue(PropertyName.TextDecorations, substr);
                props.MouseClick = GetPropertyValue(PropertyName.MouseClick, substr);

                textBlock.Inlines.Add(tempStr.Substring(0, tempStr.IndexOf(substr, StringComparison.Ordinal)));
                tempStr = tempStr.Substring(tempStr.IndexOf(substr, StringComparison.Ordinal) + substr.Length);

                textBlock.Inlines.Add(CreateRunElement(props, command));

                match = match.NextMatch();
            }
            if (!string.IsNullOrEmpty(tempStr))
                textBlock.Inlines.Add(tempStr);

            return true;
        }

        private static Run CreateRunElement(Properties props, ICommand command)
        {
            var run = new Run();

            if (!string.IsNullOrEmpty(props.MouseClick))
            {
                run.MouseEnter += (sender, args) => run.TextDecorations.Add(TextDecorations.Underline);
                run.MouseLeave += (sender, args) => run.TextDecorations.Remove(TextDecorations.Underline[0]);
                run.MouseUp += (sender, args) =>
                {
                    if (command != null && command.CanExecute(run))
                        command.Execute(run);
                };
            }
            
            if (!string.IsNullOrEmpty(props.Foreground))
            {
                var converter = new BrushConverter();
                run.Foreground = (Brush)converter.ConvertFrom(props.Foreground);
            }
            if (!string.IsNullOrEmpty(props.Background))
            {
                var converter = new BrushConverter();
                run.Background = (Brush)converter.ConvertFrom(props.Background);
            }
            if(double.TryParse(props.FontSize, out double size))
                run.FontSize = size;
            if (!string.IsNullOrEmpty(props.FontWeight))
            {
                var converter = new FontWeightConverter();
                var weight = converter.ConvertFromString(props.FontWeight);
                if (weight != null)
                    run.FontWeight = (FontWeight)weight;
            }
            if (!string.IsNullOrEmpty(props.TextDecorations))
            {
                switch (props.TextDecorations)
                {
                    case "Underline":
                        run.TextDecorations.Add(TextDecorations.Underline);
                        break;
                    case "Baseline":
                        run.TextDecorations.Add(TextDecorations.Baseline);
                        break;
                    case "OverLine":
                        run.TextDecorations.Add(TextDecorations.OverLine);
                        break;
                    case "Strikethrough":
                        run.TextDecorations.Add(TextDecorations.Strikethrough);
                        break;
                }
            }
            if (!string.IsNullOrEmpty(props.Text))
                run.Text = props.Text;

            return run;
        }

        private static string GetPropertyValue(PropertyName property, string runText)
        {
            var pattern = $"{property}=\"(.*?)\"";
            var match = Regex.Match(runText, pattern);

            if (match.Success)
            {
                var start = match.Value.IndexOf('"');
                var end = match.Value.LastIndexOf('"');
                return match.Value.Substring(start, end - start).Trim('"');
            }

            return string.Empty;
        }
    }
}
