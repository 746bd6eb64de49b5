/*
 * Describes a sellable good as the server sends it and drives its tile in the UI. Commands change
 * a quantity counter and a label that shows quantity times price, and stored color strings become
 * MAUI colors. Changes to LabelText, LabelQuantity and IsNoQuantity raise PropertyChanged so
 * bindings refresh, and IsNoQuantity also re-announces LabelText.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


namespace DravoVo.ItemsData;

public class GoodsItems : INotifyPropertyChanged
{
    private string _labelText;
    private decimal _labelQuantity;
    private bool _isNoQuantity;

    public string LabelText
    {
        get => _labelText;
        set
        {
            if (_labelText != value)
            {
                _labelText = value;
                OnPropertyChanged(nameof(LabelText));
            }
        }
    }

    public decimal LabelQuantity
    {
        get => _labelQuantity;
        set
        {
            if (_labelQuantity != value)
            {
                _labelQuantity = value;
                OnPropertyChanged(nameof(LabelQuantity));
            }
        }
    }

    /// <summary>
    /// The commands are built once here; only ChangeLabelCommand has a setter, so the quantity
    /// commands always call this instance's methods.
    /// </summary>
    public GoodsItems()
    {
        ChangeLabelCommand = new Command(ChangeLabel);
        IncreaseQuantityCommand = new Command(IncreaseQuantity);
        DecreaseQuantityCommand = new Command(DecreaseQuantity);
    }

    public ICommand ChangeLabelCommand { get; set; }
    public ICommand IncreaseQuantityCommand { get; }
    public ICommand DecreaseQuantityCommand { get; }

    private void IncreaseQuantity()
    {
        LabelQuantity++;
    }

    /// <summary>
    /// Stops at zero; unlike ChangeLabel, neither quantity command rewrites LabelText.
    /// </summary>
    private void DecreaseQuantity()
    {
        if (LabelQuantity > 0)
        {
            LabelQuantity--;
        }
    }

    public bool IsNoQuantity
    {
        get => _isNoQuantity;
        // Also raises a LabelText change, so anything bound to the label re-reads it when the flag
        // flips.
        set
        {
            if (_isNoQuantity != value)
            {
                _isNoQuantity = value;
                OnPropertyChanged(nameof(IsNoQuantity));
                OnPropertyChanged(nameof(LabelText));
            }
        }
    }


    /// <summary>
    /// Adds one to the quantity and rebuilds the label as quantity times price, with a missing
    /// price counted as zero. Example: quantity 1 and PriceOut 2.5 give "2.00 * 2.50" with the
    /// culture's currency sign. The first assignment reflects the old label; the last one ends
    /// false, since the formatted label is never blank.
    /// </summary>
    private void ChangeLabel()
    {
        IsNoQuantity = string.IsNullOrWhiteSpace(LabelText);
        LabelQuantity++;
        PriceOut ??= 0;
        LabelText = $"{LabelQuantity:N2} * {PriceOut:C2}";
        IsNoQuantity = string.IsNullOrWhiteSpace(LabelText);
    }

   
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public int ID { get; set; }
    public string DisplayName { get; set; }
    
    public string PrintName { get; set; }
    public string Code { get; set; }
    public string Barcode { get; set; }
    public string BarcodeWeight { get; set; }
    public string MeasureMain { get; set; }
    public string MeasureAdv { get; set; }
    public string Description { get; set; }
    public double Ratio { get; set; }
    public byte IsWeight { get; set; }
    public int VatGroupID { get; set; }
    public int GroupID { get; set; }
    public string GroupReference { get; set; }
    public int TypeID { get; set; }
    public int Status { get; set; }
    public string Tags { get; set; }
    public string Article { get; set; }

    public decimal Margin { get; set; }

    [NotMapped]
    public decimal? PriceOut { get; set; }
    public byte[] ImageData { get; set; }

    [NotMapped]
    public ImageSource ImageSource => ImageSource.FromStream(() => new MemoryStream(ImageData));

    [NotMapped]
    public bool isImage => ImageData != null;

    public string Color { get; set; }
    public string FontColor { get; set; }

    /// <summary>
    /// Color holds a signed 32-bit ARGB integer as text. Blank text falls back to ForestGreen, and
    /// text that Convert.ToInt32 cannot parse throws. Example: "-16777216" is opaque black. The
    /// setter discards its value.
    /// </summary>
    [NotMapped]
    public Microsoft.Maui.Graphics.Color ColorButton
    {
        get
        {
            System.Drawing.Color systemColor = System.Drawing.Color.ForestGreen;
            if (!string.IsNullOrWhiteSpace(Color))
                systemColor = System.Drawing.Color.FromArgb(Convert.ToInt32(Color));
            return SystemColorToMauiColor(systemColor);
        }
        set
        {
            
        }
    }
    
    /// <summary>
    /// Copies the four channels one to one.
    /// </summary>
    public static Microsoft.Maui.Graphics.Color SystemColorToMauiColor(System.Drawing.Color systemColor)
    {
        return new Microsoft.Maui.Graphics.Color(systemColor.R, systemColor.G, systemColor.B, systemColor.A);
    }

    /// <summary>
    /// Same parsing as ColorButton, applied to FontColor, with white as the fallback.
    /// </summary>
    [NotMapped]
    public Microsoft.Maui.Graphics.Color ColorFont
    {
        get
        {
            System.Drawing.Color systemColor = System.Drawing.Color.White;
            if (!string.IsNullOrWhiteSpace(FontColor))
                systemColor = System.Drawing.Color.FromArgb(Convert.ToInt32(FontColor));
            return SystemColorToMauiColor(systemColor);
        }
    }
}
