namespace Zalvetia.Gui.db
{
    /// <summary>
    /// The matrix store the pages use.
    /// </summary>
    public interface ICsDbContext
    {
        List<MatrixModel> GetAllMatrixs();

        MatrixModel? GetMatrix(int? id);

        int SaveMatrix(MatrixModel matrix);

        int UpdateMatrix();

        int DeleteMatrix(MatrixModel matrix);
    }
}
