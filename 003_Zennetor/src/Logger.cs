/*
 * Writes text lines to log.txt through a single shared instance, and measures managed-heap change
 * between paired begin and end calls keyed by name. The file is opened when the class is first
 * used and stays open until Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Zennetor
{
  public class Logger
  {
    private string m_fileName = "log.txt";
    private Dictionary<string, double> m_memoryLog = new Dictionary<string, double>();

    private TextWriter m_writer;

    private Logger() 
    {
      m_writer = new StreamWriter( m_fileName );
    }

    #region "singleton"
    private static readonly Logger instance = new Logger();

    public static Logger Instance {
      get { return instance; }
    }
    #endregion

    public void Dispose()
    {
      m_writer.Close();
    }

    public void Report(string txt)
    {
      m_writer.WriteLine( txt );
    }
    
    public void GCLogBegin( string name )
    {
      if ( !m_memoryLog.ContainsKey( name ) )
      {
        m_memoryLog[name] = 0;
      }
      double memoryBegin = GC.GetTotalMemory(false);
      // The value is stored in kilobytes; a later begin with the same name overwrites the earlier
      // value.
      m_memoryLog[name] = memoryBegin / 1024;
    }
    
    public void GCLogEnd( string name )
    {
      if ( m_memoryLog.ContainsKey( name ) )
      {
        double memoryEnd = GC.GetTotalMemory(false) / 1024d;
        double memoryDiff = memoryEnd - m_memoryLog[name];
        // For example, a begin at 2048 KB and an end at 2050 KB write only the name. A drop also
        // adds the warning, and no change writes nothing.
        if ( memoryDiff > 0 )
        {
          Report( name );
          return;
        }
        else if ( memoryDiff < 0 )
        {
          Report( name );
          Report("Warning: Garbage Collected");
          return;
        }
      }
      else
      {
        Report( "GCLog Error: end without begin at: " + name );
      }
    }
  }
}
