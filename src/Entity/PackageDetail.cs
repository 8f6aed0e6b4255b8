/*
 * One week of a package, holding five meal-time slots both as single strings and as string arrays.
 * The class itself does not link each string to its array. The two forms can therefore differ
 * unless the code that sets them keeps them equal.
 */
namespace Entity
{
    public class PackageDetail
    {
        public int PackageDetailID { get; set; }
        public int PackageID { get; set; }
        public int Week { get; set; }
        public string MealTime1 { get; set; }
        public string MealTime2 { get; set; }
        public string MealTime3 { get; set; }
        public string MealTime4 { get; set; }
        public string MealTime5 { get; set; }
        public string[] MealTime1array { get; set; }
        public string[] MealTime2array { get; set; }
        public string[] MealTime3array { get; set; }
        public string[] MealTime4array { get; set; }
        public string[] MealTime5array { get; set; }
    }
}
