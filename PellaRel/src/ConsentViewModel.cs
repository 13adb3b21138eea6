/*
 * Holds the name of one consent document for ConsentPage, derives its web URL and sends the
 * agreement through App.ConsentService.
 */
using System;
using System.Threading.Tasks;

namespace PellaRel
{
  class ConsentViewModel : MyViewModel
  {
    string document;

    public string DocumentUrl {
      get {
        // The page name is the text before the first underscore; for example, "privacy_2" opens
        // BuildWebUrl("privacy").
        var parts = document.Split ('_');

        if (parts.Length > 0) {
          return MyHelper.BuildWebUrl (parts[0]);
        }

        return null;
      }
    }


    public ConsentViewModel (string document)
    {
      this.document = document;
    }


    public Task GiveConsentAsync ()
    {
      return App.ConsentService.GiveConsentAsync (document);
    }
  }
}
