/*
 * A service that exposes an AbstractUpdateable through an internal property.
 */
namespace com.norronor
 {
     public abstract class AbstractUpdateableService : AbstractService
     {
         internal abstract AbstractUpdateable Updateable { get; }
     }
 }
