namespace WebReports.Api.Common
{
    // Plug-in's share of Parameter until the owner's files land.
    public partial class Parameter
    {
        /// <summary>The parameter's name, as filters write it: @Id@.</summary>
        public string Id { get { return Name; } set { Name = value; } }
    }
}
