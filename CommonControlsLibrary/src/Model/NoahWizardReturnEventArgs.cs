/*
 * Carries a wizard outcome and an untyped payload, both fixed at construction and exposed
 * read-only; callers must cast Data themselves.
 */
using CommonControlsLibrary.Implementation;

namespace CommonControlsLibrary.Model
{
  public class NoahWizardReturnEventArgs
  {
    private readonly NoahWizardResult result;
    private readonly object data;

    public NoahWizardReturnEventArgs(NoahWizardResult result, object data)
    {
      this.result = result;
      this.data = data;
    }

    public NoahWizardResult Result
    {
      get { return result; }
    }

    public object Data
    {
      get { return data; }
    }
  }
}
