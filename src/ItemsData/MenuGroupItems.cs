/*
 * Holds one menu group with its goods, optional picture and stored colours, and turns the stored
 * integers into MAUI colours for buttons and text. Both colour getters pass the stored value
 * through System.Drawing.Color.FromArgb and then SystemColorToMauiColor, so stored values are
 * packed ARGB integers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DravoVo.ItemsData
{
    public class MenuGroupItems
    {

        public int ID { get; set; }
        public string Name { get; set; }
        public int MenuID { get; set; }
        public int ParentID { get; set; }
        [NotMapped]
        public List<GoodsItems> ListGoods { get; set; }
        public byte[] ImageData { get; set; }
        [NotMapped]
        public ImageSource ImageSource => ImageSource.FromStream(() => { return new MemoryStream(ImageData); });
        [NotMapped]
        public bool isImage { get => ImageData != null; }
        public int? Color { get; set; }
        public int? FontColor { get; set; }
        [NotMapped]
        public Color ColorButton
        {
            get
            {
                System.Drawing.Color colorNet = System.Drawing.Color.ForestGreen;
                // A null int? prints as an empty string, so a missing colour falls back to
                // ForestGreen. Any number becomes a colour; for example, -16776961 (0xFF0000FF)
                // gives opaque blue.
                if (!string.IsNullOrWhiteSpace(Color.ToString()))
                {
                    colorNet = System.Drawing.Color.FromArgb(Convert.ToInt32(Color));
                }
                return SystemColorToMauiColor(colorNet);
            }
            set { }
        }
        /// <summary>
        /// Copies all four 0–255 channels unchanged, alpha included.
        /// </summary>
        public static  Color SystemColorToMauiColor(System.Drawing.Color systemColor)
        {
            // Преобразование RGB значения из System.Drawing.Color в Microsoft.Maui.Graphics.Color
            return new Microsoft.Maui.Graphics.Color(systemColor.R, systemColor.G, systemColor.B, systemColor.A);
        }
        [NotMapped]
        public Color ColorFont
        {
            get
            {
                System.Drawing.Color colorNet = System.Drawing.Color.White;
                // Same null test as ColorButton, with white as the default text colour.
                if (!string.IsNullOrWhiteSpace(FontColor.ToString()))
                {
                    colorNet = System.Drawing.Color.FromArgb(Convert.ToInt32(FontColor));
                }
                return SystemColorToMauiColor(colorNet);
            }
        }
    }
}
