using System;

namespace GalsaNia.Quatatia.Modules.Tasks
{
  [Serializable]
  public class GetTaskDataResponse
  {
    public GetTaskDataResponse()
    {
    }

    public VOTaskTemplate[] Templates { get; set; }
    public VOTaskTemplate[] Daily { get; set; }
  }
}
