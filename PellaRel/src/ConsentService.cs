/*
 * Talks to the server's /users/consents endpoint. CheckConsentsAsync asks which documents still
 * need agreement, and GiveConsentAsync posts one document name. Both pass the response to
 * HandleConsentsResponse. On success, that method parses need_consents and sends the first entry
 * as a "navigate_consent" message, so documents are shown one at a time. Errors, including
 * not-authorized ones, are only logged.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;

using Newtonsoft.Json;

using FormsToolkit;

namespace PellaRel
{
  public class ConsentService : IConsentService
  {
    async Task HandleConsentsResponse (HttpResponseMessage response)
    {
      if (response.IsSuccessStatusCode) {
        var json   = await response.Content.ReadAsStringAsync ();
        var result = JsonConvert.DeserializeObject<ConsentsResponse> (json);

        // Only the first outstanding document is sent. Later entries reach the app only through a
        // later response, such as the one returned after agreeing.
        if (result.NeedsConsents.Count > 0) {
          MessagingService.Current.SendMessage<string> ("navigate_consent", result.NeedsConsents[0]);
        }
      }
    }


    public async Task CheckConsentsAsync ()
    {
      try {
        var response = await Api.Client.GetAuthorizedAsync ("/users/consents");

        await HandleConsentsResponse (response);
      }
      catch (NotAuthorizedException ex) {
        App.Logger.TrackException (ex);
      }
      catch (System.Exception ex) {
        App.Logger.TrackException (ex);
      }
    }


    public async Task GiveConsentAsync (string document)
    {
      try {
        // The body is form-encoded with a single "document" field.
        var content = new FormUrlEncodedContent (new[] {
          new KeyValuePair<string, string> ("document", document)
        });
        var response = await Api.Client.PostAuthorizedAsync ("/users/consents", content);

        await HandleConsentsResponse (response);
      }
      catch (NotAuthorizedException ex) {
        App.Logger.TrackException (ex);
      }
      catch (System.Exception ex) {
        App.Logger.TrackException (ex);
      }
    }
  }
}
