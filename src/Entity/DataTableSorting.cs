/*
 * One sort instruction: an integer direction and the column name.
 */
namespace Entity
{
    public class DataTableSorting
    {
        public int Direction { get; set; }
        public string Column { get; set; }
    }
}
