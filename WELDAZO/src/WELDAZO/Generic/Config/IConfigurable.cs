namespace WELDAZO.Generic.Config {

/// <summary>
/// Implemented by objects that read their settings from config tables.
/// </summary>
public interface IConfigurable {
    /// <summary>
    /// This method should be used to subscribe configured object to the config tables changed event
    /// </summary>
    void Configure(params IConfigTable[] configTables);
}

}
