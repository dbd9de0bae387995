/*
 * A tag identified by Id; two tags are equal when their Ids match, whatever their names.
 */
namespace UAEOffersApp.ViewModels
{
    public class Tag
    {
        public long Id { get; set; }
        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is Tag)
                return (obj as Tag).Id == Id;
            return base.Equals(obj);
        }
    }
}
