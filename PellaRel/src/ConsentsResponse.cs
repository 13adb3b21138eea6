/*
 * Maps the server's need_consents array to a list that starts empty, so a missing key yields no
 * documents.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace PellaRel
{
  public class ConsentsResponse
  {
    [JsonProperty("need_consents")]
    public List<string> NeedsConsents { get; set; } = new List<string> ();
  }
}
