using Microsoft.Xna.Framework.GamerServices;

namespace Zennetor
{
  /// <summary>
  /// interface between game and system independent parts such file IO & networking. 
  /// </summary>
  public class SysIndependent
  {
    private static readonly SysIndependent instance;

    public static SysIndependent Instance
    {
      get
      {
        return instance;
      }
    }

    private SysIndependent()
    {
    }

    static SysIndependent()
    {
      instance = new SysIndependent();
    }

    /// <summary>
    /// Reports the XNA Guide trial flag, so features can be limited in trial mode.
    /// </summary>
    public bool IsTrialMode()
    {
      bool trial = false;
      trial = Guide.IsTrialMode;

      return trial;
    }
  }
}
