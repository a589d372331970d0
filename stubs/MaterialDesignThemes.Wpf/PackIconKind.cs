// Stand-in for MaterialDesignThemes.Wpf: the icon kinds that ClubManager names.
namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
        AccountGroup,
        Group
    }
}
