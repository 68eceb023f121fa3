/*
 * Integer ids for update pools. NONE (-1) marks an object in no pool.
 */
namespace com.norronor
 {
     public class UpdatePoolId
     {
         public const int NONE = -1;
         public const int UPDATE = 0;
         public const int LATE_UPDATE = 1;
         public const int END_OF_FRAME = 2;
     }
 }
