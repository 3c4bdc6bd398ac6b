/*
 * Turns a list of annotation tags into a colour string for a WPF binding. With no tags it returns
 * a fixed default colour. Otherwise it takes the first tag's colour and inserts a two-digit alpha
 * after the leading '#'. ConvertBack is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.WPF.Module.Converters
{
    public class TagToHighlightColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var annotationTags = value as List<AnnotationTag>;
            if (annotationTags == null || annotationTags.Count == 0)
            {
                return "#FFFF00";
            }
            else
            {
                // Two exact colour strings get their own alpha, and every other colour keeps this
                // one. The match is case-sensitive, so "#4C009A" gets "B2" rather than "99".
                var rgbAlpha = "B2";
                switch (annotationTags[0].Color)
                {
                    case "#4c009a":
                        rgbAlpha = "99";
                        break;
                    case "#363636":
                        rgbAlpha = "80";
                        break;
                }
                // Insert at index 1 assumes the colour starts with '#'. For example, "#363636"
                // becomes "#80363636", which puts the alpha first as the #AARRGGBB form expects.
                return annotationTags[0].Color.Insert(1, rgbAlpha);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
