using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Assets.Scripts.GenCode {

/// <summary>
/// Base of the text template DataListGenerator: the text written so far, the parameters in
/// Session (read by Initialize) and the error list.
/// </summary>
public class DataListGeneratorBase {
	private StringBuilder generationEnvironment;
	private ToStringInstanceHelper toStringHelper = new ToStringInstanceHelper();

	public virtual IDictionary<string, object> Session { get; set; } = new Dictionary<string, object>();

	public ErrorList Errors { get; } = new ErrorList();

	protected StringBuilder GenerationEnvironment {
		get { return generationEnvironment ??= new StringBuilder(); }
		set { generationEnvironment = value; }
	}

	public ToStringInstanceHelper ToStringHelper {
		get { return toStringHelper; }
	}

	public void Write(string textToAppend) {
		if (!string.IsNullOrEmpty(textToAppend)) {
			GenerationEnvironment.Append(textToAppend);
		}
	}

	public class ErrorList : List<string> {
		public bool HasErrors {
			get { return Count > 0; }
		}
	}

	/// <summary>
	/// Writes values the same on every machine: numbers and dates in the invariant culture.
	/// </summary>
	public class ToStringInstanceHelper {
		public IFormatProvider FormatProvider { get; set; } = CultureInfo.InvariantCulture;

		public string ToStringWithCulture(object objectToConvert) {
			if (objectToConvert == null) {
				throw new ArgumentNullException(nameof(objectToConvert));
			}
			return objectToConvert is IFormattable f ? f.ToString(null, FormatProvider) : objectToConvert.ToString();
		}
	}
}
}
