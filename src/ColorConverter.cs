/*
 * Turns a bound value into a color for data binding. A bool picks between two selection colors,
 * and an order status picks among three status colors. Each color is a settable property, so
 * markup can replace the defaults without touching the code. Conversion runs one way only.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DravoVo
{
    public class ColorConverter : IValueConverter
    {

        public Microsoft.Maui.Graphics.Color falseColor {get;set;} = Microsoft.Maui.Graphics.Color.FromArgb("#FF0000");
        public Microsoft.Maui.Graphics.Color trueColor {get;set;} = Microsoft.Maui.Graphics.Color.FromArgb("#228B22");
        /// <summary>
        /// NoEmptyOrder serves both OrderNoEmpty and Precheque, so changing it recolors both
        /// statuses at once.
        /// </summary>
        public Microsoft.Maui.Graphics.Color NoEmptyOrder {get;set;} = Microsoft.Maui.Graphics.Color.FromArgb("#FF0000");
        public Microsoft.Maui.Graphics.Color NoOrder {get;set;} = Microsoft.Maui.Graphics.Color.FromArgb("#228B22");
        public Microsoft.Maui.Graphics.Color EmptyOrder {get;set;} = Microsoft.Maui.Graphics.Color.FromArgb("#ff8c00");
        /// <summary>
        /// None maps to green, OrderEmpty to orange, and OrderNoEmpty or Precheque to red. A bool
        /// (a menu tab's IsSelected) maps to trueColor or falseColor. Any other value falls through
        /// to black.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool isTrue)
            {
                return isTrue ? trueColor : falseColor;
            }
            if(value is ItemsData.OrderStatus status)
            {
                // A status with no case here leaves the switch and reaches the black fallback
                // below. So does a null or any non-bool, non-status value.
                switch(status)
                {
                    case ItemsData.OrderStatus.None:
                        return NoOrder;
                    case ItemsData.OrderStatus.OrderEmpty:
                        return EmptyOrder;
                    case ItemsData.OrderStatus.OrderNoEmpty:
                    case ItemsData.OrderStatus.Precheque:
                        return NoEmptyOrder;

                }
            }
            return Microsoft.Maui.Graphics.Colors.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that use this converter must stay one-way; writing a value back through it
            // throws.
            throw new NotImplementedException();
        }
    }
}
