/*
 * Base for pool-driven updatables. Each tracks its current pool, NONE at first, and exposes a
 * pool-request event.
 */
using System;
 
 namespace com.norronor
 {
     public abstract class AbstractUpdateable
     {
         internal abstract event EventHandler<UpdateEventArgs> updatePoolRequested;
        
         internal int currentUpdatePool = UpdatePoolId.NONE;

         internal abstract void Update();        
     }
 }
