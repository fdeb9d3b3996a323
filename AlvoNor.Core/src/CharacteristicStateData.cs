namespace AlvoNor.Core
{

/// <summary>
/// Represents characteristic with specifier of state.
/// The state is normally value from 0 to 1 and determines for example position of some control element
/// (like valves etc.).
/// </summary>
/// <typeparam name="T">Type of characteristic, for example <see cref="LorsaRa.Modelling.LinearRelation1"/></typeparam>
public class CharacteristicStateData<T>
{

  /// <summary>
  /// State is normally between 0 and 1, for example a valve position, but the constructor does not
  /// check this.
  /// </summary>
  public CharacteristicStateData(T characteristic, double state)
  {
    Characteristic = characteristic;
    State = state;
  }

  public T Characteristic { get; set; }
  public double State { get; set; }

  /// <summary>
  /// The same characteristic in the same state, so a list filled with AddNotContained (the
  /// product detail) holds each once.
  /// </summary>
  public override bool Equals(object obj) => obj is CharacteristicStateData<T> other && Equals(Characteristic, other.Characteristic) && State == other.State;

  public override int GetHashCode() => System.HashCode.Combine(Characteristic, State);
}

}
