/// <summary>
/// A contract with one member, GetNumberOfRows, which returns a row count.
/// </summary>
public interface ITableViewDataSource
{
    int GetNumberOfRows();
}
