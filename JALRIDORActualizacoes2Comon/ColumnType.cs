namespace JALRIDORActualizacoes2Comon
{
    /// <summary>
    /// Tipo de uma coluna de eListView: texto, ou data (mostrada como data e ordenada como data).
    /// </summary>
    public enum ColumnType
    {
        eTexto = 0,
        eData = 1
    }
}
