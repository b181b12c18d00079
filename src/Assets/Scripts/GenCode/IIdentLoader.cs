using System.Collections.Generic;
using Assets.Scripts.LoaderEntity;

namespace Assets.Scripts.GenCode {

/// <summary>
/// One id list for DataListGenerator: LoadIdents reads it from the data, and the generator writes
/// it as a subclass of constants, by default "_id" with the id as an int.
/// </summary>
public interface IIdentLoader {
	void LoadIdents();
	List<Ident> GetIdents();
	string GetNameSubclass();
	bool CustomVarName();
	string MakeVarName(Ident ident);
	bool HasCustomValue();
	string CustomValueString();
	string CustomValue(Ident ident);
}
}
