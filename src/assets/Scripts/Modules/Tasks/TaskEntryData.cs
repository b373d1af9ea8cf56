using UnityEngine;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Modules.Mongo;


namespace GalsaNia.Quatatia.Modules.Tasks.Systemlog {
   
   /// <summary>
   /// Task entry data.
   /// </summary>
   public class TaskEntryData : IEntryData {

      /// <summary>
      /// Initializes a new instance of the <see cref="TaskEntryData"/> class.
      /// </summary>
      /// <param name="id">Identifier.</param>
      public TaskEntryData(MongoId id, TaskState state) {
         // A system log entry that records a task's id and its state at the moment of logging.
         // Neither value changes after construction.
         Id = id;
         State = state;
      }


      /// <summary>
      /// Gets the identifier.
      /// </summary>
      /// <value>The identifier.</value>
      public MongoId Id { get; private set; }

      /// <summary>
      /// Gets the state.
      /// </summary>
      /// <value>The state.</value>
      public TaskState State { get; private set; }
   }
}
