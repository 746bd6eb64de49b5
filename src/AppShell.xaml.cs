/*
 * Shell page whose layout comes entirely from its XAML markup.
 */
namespace DravoVo;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();

    }
}
