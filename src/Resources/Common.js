// Client helpers shared by the SyleTo controls. Loaded before each control's own script and
// concatenated with Menu.js in builder mode, so every statement ends with a semicolon.
var cmn = {
	// The element for an id, or the element itself; null when there is none.
	Mko: function (o) {
		if (o == null || o == undefined || o == '') return null;
		if (typeof o != 'string') return o;
		return document.getElementById(o);
	},
	// The state field <prefix><crc>_vs of an instance.
	GVs: function (prefix, crc) {
		var e = document.getElementById(prefix + crc + '_vs');
		return e ? e.value : '';
	},
	SVs: function (prefix, crc, value) {
		var e = document.getElementById(prefix + crc + '_vs');
		if (e) e.value = value;
	},
	// The argument for a state field, to carry its current value inside a callback.
	VsArg: function (prefix, crc) {
		return '&' + prefix + crc + '_vs=' + encodeURIComponent(cmn.GVs(prefix, crc));
	},
	// The server's Util.EncodeValue and DecodeValue.
	EnV: function (t) {
		return String(t).replace(/;/g, '%FA0').replace(/'/g, '%FB0').replace(/\\/g, '%FD0').replace(/"/g, '%FE0').replace(/=/g, '%FG0').replace(/,/g, '%FH0').replace(/<br[^>]*>/gi, '%FFFBR');
	},
	DeV: function (t) {
		return String(t).replace(/%FA0/g, ';').replace(/%FB0/g, "'").replace(/%FD0/g, '\\').replace(/%FE0/g, '"').replace(/%FG0/g, '=').replace(/%FH0/g, ',').replace(/%FFFBR/g, '<BR>');
	},
	// Sends 'AJX_CMD=<cmd>' plus the already encoded argument text to the instance o;
	// ok(result, context) gets the answer, errors are alerted when warnings are on.
	Clb: function (o, cmd, args, ok, context) {
		WebForm_DoCallback(o.uid, 'AJX_CMD=' + cmd + (args || ''), ok, context, function (m) { if (o.wen == 'true') alert(m); }, true);
	},
	AddEv: function (e, name, f) {
		if (e.addEventListener) e.addEventListener(name, f, false); else e.attachEvent('on' + name, f);
	},
	// Runs a piece of the page's client code; an error is alerted when warnings are on.
	Run: function (o, code, self) {
		if (code == null || code == '') return;
		try { return new Function(code).call(self || window); } catch (e) { if (o && o.wen == 'true') alert(e.message); }
	}
};
