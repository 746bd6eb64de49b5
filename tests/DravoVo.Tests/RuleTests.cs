/*
 * Checks two app rules directly: how ChangeTheme flips, stores and applies the theme, and how an
 * order line's SumPrice handles missing prices.
 */
using DravoVo.ItemsData;
using ZalmeTro.Models;
using Xunit;

namespace DravoVo.Tests;

/// <summary>Rules the jobs rest on, where no job test takes their path.</summary>
public class RuleTests
{
    [Fact]
    public async Task ChangeTheme_toggles_and_saves_keeps_the_stored_theme_at_start_and_makes_others_dark()
    {
        await using var s = await Session.Start();
        // Theme changes touch Application.Current, so these steps run on the phone's UI thread.
        var results = s.OnUi(() =>
        {
            Settings.Theme = 2;
            var toLight = (Settings.ChangeTheme(), Settings.Theme, Preferences.Get("Theme", 0), Application.Current.UserAppTheme);
            // With isStart the stored theme 1 stays light instead of flipping back to dark.
            var atStart = (Settings.ChangeTheme(isStart: true), Settings.Theme, Preferences.Get("Theme", 0), Application.Current.UserAppTheme);
            var toDark = (Settings.ChangeTheme(), Settings.Theme, Preferences.Get("Theme", 0), Application.Current.UserAppTheme);
            // Stored 0 and Theme 7 match neither the light nor the dark value, yet the expected
            // result is dark with 2 saved.
            Preferences.Set("Theme", 0);
            Settings.Theme = 7;
            var other = (Settings.ChangeTheme(), Settings.Theme, Preferences.Get("Theme", 0), Application.Current.UserAppTheme);
            return new[] { toLight, atStart, toDark, other };
        });
        Assert.Equal(("Тема: Светлая", 1, 1, AppTheme.Light), results[0]);
        Assert.Equal(("Тема: Светлая", 1, 1, AppTheme.Light), results[1]);
        Assert.Equal(("Тема: Тёмная", 2, 2, AppTheme.Dark), results[2]);
        Assert.Equal(("Тема: Тёмная", 2, 2, AppTheme.Dark), results[3]);
    }

    [Fact]
    public void SumPrice_is_null_without_a_price_and_skips_modifiers_without_one()
    {
        var line = new OrdersDetails { Quantity = 2, Discount = 10 };
        Assert.Null(line.SumPrice);
        line.Price = 200;
        line.Modificators = new List<OrdersDetails> { new() { Quantity = 1, Price = 50 }, new() { Quantity = 3 } };
        // 410 equals 2×200 less 10 percent, plus 1×50; the unpriced modifier adds nothing.
        Assert.Equal(410m, line.SumPrice);
    }
}
