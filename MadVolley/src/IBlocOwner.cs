namespace MadVolley
{
	/// <summary>
	/// Implemented by owners that must be told when one of their blocs is destroyed.
	/// </summary>
	public interface IBlocOwner
	{
		// Called when the bloc is destroyed
		void BlocDestroyed(CBloc a_Bloc);
	}
}
