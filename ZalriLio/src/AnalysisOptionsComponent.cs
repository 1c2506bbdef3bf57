/*
 * Holds one editable value for each engine option in a fixed table, pairing the table's caption
 * and description with the matching IOptions property, which is found by reflection. A caller
 * loads every value from an IOptions object, lets the user change them through the IOptionValue
 * list, and then writes them back. LoadFrom and ApplyTo reach the options object only through each
 * value's PropertyInfo. A value raises ValueChanged only when the object assigned to it differs
 * from the one it holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// The values the Options dialog edits: one IOptionValue for each setting of the engine's IOptions.
/// The values are loaded from a session's options and written back only when the user accepts them.
/// </summary>
internal class AnalysisOptionsComponent : Component
{
   /// <summary>
   /// Builds the values in table order, so Values lists them in the order of Descriptions; no
   /// options object is read until LoadFrom, so each Value starts as null.
   /// </summary>
   public AnalysisOptionsComponent()
      {
      m_Values = new List<IOptionValue>();
      foreach (OptionDescription description in Descriptions)
         {
         m_Values.Add( new OptionValue( description ) );
         }
      }

   /// <summary>
   /// The live list, not a copy; the loops in LoadFrom and ApplyTo cast each entry to OptionValue,
   /// so only entries made here may be in it.
   /// </summary>
   public IList<IOptionValue> Values
      {
      get
         {
         return m_Values;
         }
      }

   /// <summary>
   /// Assigning through the Value setter means that a value equal to the one held, such as a boxed
   /// 5 replacing a boxed 5, raises no ValueChanged.
   /// </summary>
   public void LoadFrom( IOptions options )
      {
      foreach (OptionValue value in m_Values)
         {
         value.Value = value.Property.GetValue( options, null );
         }
      }

   /// <summary>
   /// Compares with the options object's current value first, so a setting left as it was loaded is
   /// not written and its IOptions setter is not called.
   /// </summary>
   public void ApplyTo( IOptions options )
      {
      foreach (OptionValue value in m_Values)
         {
         if (!Equals( value.Property.GetValue( options, null ), value.Value ))
            value.Property.SetValue( options, value.Value, null );
         }
      }

   internal sealed class OptionDescription
      {
      internal OptionDescription( string identifier, string caption, string description )
         {
         Identifier = identifier;
         Caption = caption;
         Description = description;
         }

      internal readonly string Identifier;
      internal readonly string Caption;
      internal readonly string Description;
      }

   internal sealed class OptionValue : IOptionValue
      {
      internal OptionValue( OptionDescription description )
         {
         m_Description = description;
         // The identifier must be the exact name of a public property of IOptions, or GetProperty
         // returns null and ValueType and the load and apply loops have no property to use.
         m_Property = typeof(IOptions).GetProperty( description.Identifier );
         }

      public object Value
         {
         get
            {
            return m_Value;
            }
         set
            {
            // The static object.Equals accepts null on either side and compares boxed values by
            // value, so reassigning an equal setting is silent.
            if (!Equals( m_Value, value ))
               {
               m_Value = value;
               if (ValueChanged != null)
                  ValueChanged( this, EventArgs.Empty );
               }
            }
         }

      public string Identifier
         {
         get
            {
            return m_Description.Identifier;
            }
         }

      public string Caption
         {
         get
            {
            return m_Description.Caption;
            }
         }

      public string Description
         {
         get
            {
            return m_Description.Description;
            }
         }

      public Type ValueType
         {
         get
            {
            return m_Property.PropertyType;
            }
         }

      internal PropertyInfo Property
         {
         get
            {
            return m_Property;
            }
         }

      public event EventHandler ValueChanged;

      readonly OptionDescription m_Description;
      readonly PropertyInfo m_Property;
      object m_Value;
      }

   /// <summary>
   /// Each identifier names an IOptions property, and the caption and description are the text
   /// shown to the user.
   /// </summary>
   static readonly OptionDescription[] Descriptions = new OptionDescription[]
      {
      new OptionDescription( "FrameworkVersion", ".NET Framework version", "The version of the .NET Framework whose assemblies the analysed code calls into. Changing it starts a new session." ),
      new OptionDescription( "MaxOverrides", "Maximum overrides followed per virtual call", "How many overriding methods are followed when a virtual or interface method is called; more is more thorough and slower." ),
      new OptionDescription( "CheckSpecificInstances", "Check specific instances", "Follow only the overrides of the class actually called, where it can be worked out." ),
      new OptionDescription( "CheckSpecificParameters", "Check specific parameters", "Use the values of parameters, where known, to leave out exceptions that cannot happen." ),
      new OptionDescription( "EliminateCodeBranches", "Eliminate unreachable code branches", "Leave out exceptions thrown in branches that the known values never reach." ),
      new OptionDescription( "DetectNullReferenceExceptions", "Detect NullReferenceExceptions", "Report where a null reference can be dereferenced." ),
      new OptionDescription( "DetectInvalidCastExceptions", "Detect InvalidCastExceptions", "Report casts that can fail." ),
      new OptionDescription( "UseFastMode", "Fast mode", "Analyse faster with less precision." ),
      new OptionDescription( "IgnoreChattyClasses", "Ignore chatty classes", "Do not follow calls into classes that throw from almost every method." ),
      new OptionDescription( "DoNotFollowGenericInterfaces", "Do not follow generic interfaces", "Do not follow calls made through generic interfaces." ),
      new OptionDescription( "AllowMissingDependencies", "Allow missing dependencies", "Analyse even when referenced assemblies are missing." ),
      new OptionDescription( "MethodErrorsAreNonFatal", "Continue after method errors", "Carry on when a called method cannot be analysed." )
      };

   readonly List<IOptionValue> m_Values;
}
