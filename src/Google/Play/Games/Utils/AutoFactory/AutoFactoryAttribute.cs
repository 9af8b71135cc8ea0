/*
 * Marker attributes: one goes on constructors and carries two optional types that default to null;
 * the other marks parameters and carries no data.
 */
using System;

namespace Google.Play.Games.Utils.AutoFactory;

[AttributeUsage(AttributeTargets.Constructor)]
internal class AutoFactoryAttribute : Attribute
{
  public Type? FactoryBaseType { get; set; } = null;

  public Type? ReturnType { get; set; } = null;
}

[AttributeUsage(AttributeTargets.Parameter)]
internal class InjectedAttribute : Attribute
{}
