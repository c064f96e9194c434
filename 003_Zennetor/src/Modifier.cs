/*
 * Base for behaviours attached to a Dynob. Every lifecycle hook is an empty virtual for subclasses
 * to fill, Register stores the owner, and Reset replays the recorded initial parameters through
 * AddParameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace Zennetor
{
  public class Modifier : IParametrizable
  {
    protected string m_Name;
    protected Dynob dynob; // owner

    public string Name 
    {
      get { return m_Name; }
      set { m_Name = value; }
    }

    public bool Active
    {
      get { return m_Active; }
      set { m_Active = value; }
    }
    private bool m_Active = true;

    protected List<InstanceParameter> m_initialParameterList = new List<InstanceParameter>();
    
    public Modifier()
    {
    }
    
    /// <summary>
    /// Only the name and active flag are copied; the owner comes from a later Register.
    /// </summary>
    public Modifier( Modifier m )
    {
      m_Name = m.m_Name;
      m_Active = m.m_Active;
    }
    
    public virtual Modifier Clone()
    {
      return new Modifier( this );
    }
    
    public virtual void AddParameter( InstanceParameter parameter )
    {
    }
    
    public virtual void Register( Dynob dynob )
    {
      this.dynob = dynob;
    }
    
    public virtual void Update( float time )
    {
    }
    
    public virtual void OnLoad()
    {
    }
    
    public virtual void Initialize()
    {
    }
    
    public virtual void OnStart()
    {
    }
    
    public virtual void OnEnd()
    {
    }
    
    public virtual void Reset()
    {
      // The base AddParameter does nothing, so Reset has an effect only in subclasses that
      // override it.
      foreach ( InstanceParameter p in m_initialParameterList)
      {
        this.AddParameter(p);
      }
    }

    protected void AddInitialParameter( InstanceParameter parameter )
    {
      // Parameters match by name, and the first one recorded for a name is kept; later ones with
      // that name are dropped.
      if ( ( from p in m_initialParameterList
                                  where p.name == parameter.name
                                  select p ).Count() == 0 )
      {
        m_initialParameterList.Add( parameter );
      }
    }
    
    public override string ToString()
    {
      return this.m_Name;
    }

    public virtual void UpdateXml( XElement xml )
    {
    }
  }
}
