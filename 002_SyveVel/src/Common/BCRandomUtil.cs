using System;
namespace SyveVel.Common {
  /// <summary>
  /// Utilidades para generacion de numeros aleatorios.
  /// </summary>
  public class BCRandomUtil {
    /// <summary>
    /// The generator is static and shared by all instances. At least one instance must be
    /// constructed before getFloat is called.
    /// </summary>
    private static Random random;

    public BCRandomUtil() {
      if (random == null) {
        random = new Random();
      }
    }

    /// <summary>
    /// Obtiene un numero aleatorio u, de tal modo que se cumple min &lt;= u  &lt; max
    /// </summary>
    /// <param name="min">Minimo numero que se espera obtener.</param>
    /// <param name="max">Numero superior al maximo numero que se espera obtener.</param>
    /// <returns>min &lt;= u  &lt; max</returns>
    public float getFloat(float min, float max) {
      // For example, min 2, max 5 and NextDouble 0.5 give 3.5.
      return min + (float)random.NextDouble() * (max - min);
    }

  }
}
