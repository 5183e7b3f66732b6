namespace NormeRex.Data.Assays
{
  using static NormeRex.Data.Layout.LayoutDetails;
  using NormeRex.Data.Pmc;

  /// <summary>Holds the data for an assay</summary>
  public class SampleDataContext : ISampleDataContext
  {
    private readonly Layout m_Layout;
    private readonly Containers<double> m_Containers;
    private readonly SupportedMeasurements m_Measurements;

    /// <summary>Create new instance, used by subclasses to set member variables.</summary>
    /// <param name="layout">Layout of the containers</param>
    /// <param name="containers">Raw data (wells) in one or more containers</param>
    /// <param name="measurements">The measurements</param>
    public SampleDataContext(Layout layout, Containers<double> containers, SupportedMeasurements measurements)
    {
      // All three arguments are required, so the properties never return null; a null argument
      // throws before any field is set.
      this.m_Layout = layout ?? throw new System.ArgumentNullException(nameof (layout));
      this.m_Containers = containers ?? throw new System.ArgumentNullException(nameof (containers));
      this.m_Measurements = measurements ?? throw new System.ArgumentNullException(nameof (measurements));
    }

    /// <summary>Gets the layout of the containers.</summary>
    /// <value>The layout.</value>
    /// <remarks>Confusingly, the word <i>layout</i> is used both for the physical layout of the wells in the containers (<see cref="T:NormeRex.Data.Layout.LayoutDetails.Layout" />) and the logical equivalent of layering.</remarks>
    public Layout Layout => this.m_Layout;

    /// <summary>
    /// Containers and Measurements stay private so that callers see the container count only
    /// through ContainerCount, which applies the plex rule.
    /// </summary>
    private Containers<double> Containers => this.m_Containers;

    private SupportedMeasurements Measurements => this.m_Measurements;

    /// <summary>Gets number of containers. A typical microfluidic biomedical chip has only one container.</summary>
    /// <value>The number of containers.</value>
    public int ContainerCount
    {
      // When plex containers are used the whole run reports one container, whatever
      // Containers.Count holds; otherwise each container counts as a plate.
      get => !this.Measurements.UsePlexContainers ? this.Containers.Count : 1;
    }
  }
}
