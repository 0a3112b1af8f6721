using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// Implemented by components that report which base class they are registered under in a database.
/// </summary>
public interface IRegisteredComponent
{
	/// <summary>
	/// Why do we have this. Because some components might have multiple "versions" that derive from
	/// a certain base class that this is getting queried with. For instance, if you're querying wheel suspension,
	/// you might get multiple existing components (for instances Suspension Version1 or Suspension Version2) that both have the base class Suspension.
	/// The reason why we need that is because some of our ComponentDatabases need a certain kind of field that might only exist in specific versions.
	/// For instance Suspension Version2 might add a bool to specify whether a motor is attached or not. This information is needed in the database.
	/// </summary>
	Type GetRegisteredComponentBaseClassType();
}
