/*
 * Defines what every competition template provides and finds the templates at runtime. A template
 * supplies Paragraph and Name, and its ToCompetition override starts from the base competition and
 * appends rounds through CreateNewRound. RuleTemplateHelper finds templates by namespace through
 * reflection, creates them with parameterless constructors and lists their settable properties for
 * editing.
 */
using ShowJumping.Timing.Exchange;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ShowJumping.Timing.RuleTemplates
{
  [Serializable]
  public abstract class RuleTemplateBase
  {
    public abstract string Paragraph { get; }

    public virtual Exchange.Competition ToCompetition()
    {
      // The nested initializer sets Paragraph on the Settings object that the Competition
      // constructor provides instead of assigning a new one, so Settings must already exist there.
      Exchange.Competition competition = new Exchange.Competition()
      {
        Name = Name,
        Settings = {
          Paragraph = Paragraph
        }
      };
      return competition;
    }

    internal static Round CreateNewRound(Exchange.Competition klasse)
    {
      Round stage = new Round();
      // This append is what puts the round into the competition, so templates get their round
      // order from the order of their calls.
      klasse.Rounds.Add(stage);
      return stage;
    }

    public abstract string Name { get; }

    public virtual bool Available => true;
  }

  public static class RuleTemplateHelper
  {
    public static List<Type> GetRuleTemplateTypes(string federationNamespace = "Fei")
    {
      Type[] types;
      try
      {
        types = Assembly.GetAssembly(typeof(RuleTemplateBase)).GetTypes();
      }
      catch (ReflectionTypeLoadException e)
      {
        // Where the WPF assemblies are missing (Mono), the assembly's WPF helper types cannot load;
        // the templates still can.
        types = e.Types.Where(t => t != null).ToArray();
      }
      // Only direct subclasses of RuleTemplateBase in the named namespace match; for example,
      // "Oeps" selects ShowJumping.Timing.RuleTemplates.Oeps. Available is not checked here.
      return types
        .Where(t => t.IsClass
                    && t.Namespace == "ShowJumping.Timing.RuleTemplates." + federationNamespace
                    && t.BaseType == typeof(RuleTemplateBase))
        .ToList();
    }

    public static List<RuleTemplateBase> GetRuleTemplates(string federationNamespace = "Fei")
    {
      var types = GetRuleTemplateTypes(federationNamespace);
      var items = new List<RuleTemplateBase>();
      foreach (var type in types)
      {
        // Requires a public parameterless constructor, which each template declares, so every
        // property starts at that constructor's defaults.
        var instance = (RuleTemplateBase)Activator.CreateInstance(type);
        items.Add(instance);
      }

      return items;
    }

    /// <summary>
    ///   Return the properties of the competition the user can modify.
    /// </summary>
    public static List<PropertyInfo> GetCompetitionProperties(RuleTemplateBase competition)
    {
      return GetCompetitionProperties(competition.GetType());
    }

    private static List<PropertyInfo> GetCompetitionProperties(Type t)
    {
      // GetSetMethod() without arguments returns only a public setter, so the get-only Paragraph,
      // Name and Available drop out. For TableA, only TableAParagraph remains.
      return t.GetProperties()
        .Where(p => p.GetSetMethod() != null)
        .ToList();
    }
  }
}
