// Stand-in for Android.Database.ICursor: rows of a query with named columns, read at the current row.
namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }

        bool MoveToFirst();

        bool MoveToNext();

        int GetColumnIndex(string columnName);

        int GetInt(int columnIndex);

        long GetLong(int columnIndex);

        string GetString(int columnIndex);

        void Close();
    }
}
