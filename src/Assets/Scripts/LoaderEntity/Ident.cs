/*
 * Holds a name, id and category together; ToString formats them as labelled pairs.
 */
namespace Assets.Scripts.LoaderEntity {

public class Ident {
	public string name;
	public string id;
	public string category;
		
	public Ident(string id, string name, string category) {
			this.id = id;
			this.name = name;
			this.category = category;
	}
		
	public string ToString() {
			return "name: " + name + " id: " + id + " category: "+ category;
		}
		
}
}
