namespace AlvoNor.Products.G3.DuoventCompact2018;

/// <summary>
///     Where the four air flanges of the unit sit (see Model3DFactory). A..P measure from the negative depth end;
///     the "2" variants, declared after P in the order the factory handles them, measure from the positive end.
/// </summary>
public enum TypeOfFlangeConfiguration
{
    A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P,
    D2, C2, B2, A2, H2, G2, F2, E2, L2, K2, J2, I2, P2, O2, N2, M2
}
