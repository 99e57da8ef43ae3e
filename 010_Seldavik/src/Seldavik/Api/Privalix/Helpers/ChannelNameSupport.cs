using Seldavik.Api.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldavik.Api.Privalix.Helpers
{
  /// <summary>
  /// registration result
  /// </summary>
  internal enum NameRegistrationResult
  {
    Succes,
    Failed_Duplicate,
    Failed_InvalidName,
  }


  /// <summary>
  /// Helper class to make sure that no name collisions with identical channel names occur
  /// In addition, the channels are checked for including unsupported characters 
  /// </summary> 
  internal class ChannelNameSupport
  {
    private const char _replacementchar = '_';

    //registered names
    private List<string> m_RegisteredNames = new List<string>();

    //invalid characters, if found in any string, it will be considered as not valid
    private string invalidChars = "'!. +-*/><@,;,[]{}()\"";

    public ChannelNameSupport()
    {
    }

    /// <summary>
    /// indicates if the proposed name contains only valid characters
    /// </summary>
    /// <param name="Name"></param>
    /// <returns></returns>
    internal bool IsValidName(string Name)
    {
      if (string.IsNullOrWhiteSpace(Name))
      {
        return false;
      }

      for (int i = 0; i < this.invalidChars.Length; i++)
      {
        if (Name.Contains(invalidChars[i]))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// creates a unique and valid variant of the proposed name. The return value is different, when invalid/duplicate
    /// </summary>
    /// <param name="Name"></param>
    internal void CreateUniqueValidName(ref string Name)
    {
      if (!IsValidName(Name))
      {
        if (string.IsNullOrWhiteSpace(Name))
        {
          Name += "Empty";
        }

        //replace all invalid characters by underscores
        for (int i = 0; i < this.invalidChars.Length; i++)
        {
          Name = Name.Replace(this.invalidChars[i], _replacementchar);
        }
      }

      //start with an indexer of "_001"
      int counter = 1;
      string newname = Name;

      while (m_RegisteredNames.Contains(newname))
      {
        newname = Name;
        newname += string.Format("_{0:000}", counter);
        counter++;
      }

      //take the resulting name
      Name = newname;
    }

    /// <summary>
    /// Registers new unused channel name. And provides feedback, if it was valid or if it failed
    /// </summary>
    /// <param name="Name"></param>
    internal NameRegistrationResult RegisterName(string Name)
    {
      if (m_RegisteredNames.Contains(Name))
        return NameRegistrationResult.Failed_Duplicate;

      if (!IsValidName(Name))
        return NameRegistrationResult.Failed_InvalidName;

      //register the new filled name
      m_RegisteredNames.Add(Name);

      return NameRegistrationResult.Succes;
    }

    /// <summary>
    /// unregisters a stored name. This happens i.e. when a channel is replaced with a different name, and the name removed will be available again. If the name is not registered, no action is taking place, but for now, no feedback is provided either.
    /// </summary>
    /// <param name="Name"></param>
    internal void UnRegisterName(string Name)
    {
      //unregister the stored name
      m_RegisteredNames.Remove(Name);
    }
  }
}
