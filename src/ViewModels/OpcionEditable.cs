namespace ClubManager.ViewModels;

/// <summary>
/// Editable option of a campaign (its stored form is CampanaOpcion).
/// </summary>
public class OpcionEditable : BaseViewModel
{
    private string _valor = "";

    public string Valor { get => _valor; set => SetProperty(ref _valor, value); }
}
