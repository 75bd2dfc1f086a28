namespace Cybelio.CIMTool.Types {
  /// <summary>
  /// The base gives an empty label and description.
  /// </summary>
  public class BaseWrapper {
    /// <summary>
    /// Derived instances override this to provide a display label for the instance
    /// </summary>
    public virtual string GetDisplayLabel() {
      return string.Empty;
    }

    /// <summary>
    /// Derived instances override this to provide a description of the content of the instance
    /// </summary>
    public virtual string GetDescription( ) {
      return string.Empty;
    }

    /// <summary>
    /// Returning 0 makes every pair compare equal unless a subtype overrides this, so sorts keep no
    /// meaningful order by default.
    /// </summary>
    public virtual int Compare(BaseWrapper other) {
      return 0;
    }
  }
}
