/*
 * Lazily creates one SqLiteHelper for db\mydb.db on the first call; later calls return that same
 * instance.
 */
namespace elteNia.sqlLite
{
    class SqLiteFactory
    {
        public static SqLiteHelper GetInstance()
        {
            if (_sql == null)
            {
                _sql = new SqLiteHelper("db\\mydb.db");
            }
            return _sql;

        }

        private static SqLiteHelper _sql;
    }
}
