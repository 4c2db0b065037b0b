namespace App.Droid.Pedidos.EdicaoItemPedidoPacote
{
    /// <summary>
    /// Request codes of the screens the item edit opens for a result. GRADE is the grade edit
    /// (EdicaoGrade, EdicaoGradeTablet or EdicaoGradeV3Activity); its value stays apart from
    /// PoliticaSugestoesActivity.RegraDePoliticaSelecionadaPeloUsuario, which answers to the same
    /// OnActivityResult.
    /// </summary>
    public enum RequestCode
    {
        GRADE = 1
    }
}
