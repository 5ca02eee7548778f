/*
 * Before the Parse initializer's own Awake runs, replaces its application ID and .NET key with a
 * registered ParseConfig's values; otherwise the serialized values stay.
 */
using UnityEngine;
using Parse;

public class DynamicParseInitializeBehaviour : ParseInitializeBehaviour
{
    public override void Awake()
    {
        ParseConfig parseConfig = PlatformConstants.GetConfig<ParseConfig>();
        
        if(parseConfig != null)
        {
            this.applicationID = parseConfig.ApplicationKey;
            this.dotnetKey = parseConfig.DotNetKey;
        }
        
        base.Awake();
    }
    
    void Start()
    {
    }
}
