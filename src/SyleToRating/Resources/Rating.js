// Client script of the SyleTo Rating control. The server writes the instance <crc>L (nids, dir,
// MnVl, MxVl, DfVl, AtPB, AtCB, ClClk, ClAfCB and the images sgm, sgmA, sgmD, sgmDA, sgm*_<id>),
// the div <crc>_md, one img <crc>_<segment id> per segment and the field ssin_<crc>_vs.
var rt = {
	SegmentID: '',
	SegmentValue: 0,
	SELSEGMENT_ID_LAST: '',
	SELSEGMENT_VALUE_LAST: 0,
	SELSEGMENT_ID: '',
	SELSEGMENT_VALUE: 0,
	// The parameter the last callback brought back.
	Parameter: '',

	// The instance of crc (or of the element <crc>_...), its segment ids parsed from nids once.
	g: function (crc) {
		if (typeof crc != 'string') crc = crc.id.substring(0, crc.id.indexOf('_'));
		var o = window[crc + 'L'], re = /<i([^\s\/>]+)>/g, m;
		if (o && !o.ids) {
			o.crc = crc;
			o.ids = [];
			while ((m = re.exec(o.nids)) != null) o.ids.push(m[1]);
		}
		return o;
	},

	// The position of a segment id, -1 when it is not there.
	x: function (o, id) {
		for (var j = 0; j < o.ids.length; j++) if (o.ids[j] == id) return j;
		return -1;
	},

	// The value of the segment at position k, spread evenly between MnVl and MxVl.
	val: function (o, k) {
		return o.MnVl + (k + 1) * (o.MxVl - o.MnVl) / o.ids.length;
	},

	// The selected position: the segment in ssin_, else the one DfVl reaches.
	s: function (o) {
		var id = cmn.GVs('ssin_', o.crc);
		if (id != '') return rt.x(o, id);
		if (o.DfVl == undefined) return -1;
		return Math.round((parseFloat(o.DfVl) - o.MnVl) / (o.MxVl - o.MnVl) * o.ids.length) - 1;
	},

	// The current value: that of the selected segment, else DfVl, else 0.
	cv: function (o) {
		if (cmn.GVs('ssin_', o.crc) != '') return rt.val(o, rt.s(o));
		return o.DfVl == undefined ? 0 : parseFloat(o.DfVl);
	},

	// Paints the segments filled from position k by the direction; a marks a hover.
	p: function (o, k, a) {
		for (var j = 0; j < o.ids.length; j++) {
			var id = o.ids[j], e = cmn.Mko(o.crc + '_' + id);
			if (!e) continue;
			var on = k >= 0 && (o.dir == 'R' ? j >= k : (o.dir == 'N' ? j == k : j <= k));
			e.src = rt.im(o, on ? 'sgm' : 'sgmD', id, a).src;
		}
	},

	// The image n ('sgm' or 'sgmD') of a segment, its active form on a hover. A segment's own
	// images count only with a skin folder, as in the markup.
	im: function (o, n, id, a) {
		var own = o.sfu != '' && o[n + '_' + id];
		if (own) return (a && o[n + 'A_' + id]) || own;
		return (a && o[n + 'A']) || o[n];
	},

	// Paints the selection once the instance and its markup are there.
	i: function (crc, n) {
		var o = rt.g(crc);
		if (!o || !cmn.Mko(crc + '_md')) {
			if (n < 50) setTimeout(function () { rt.i(crc, n + 1); }, 100);
			return;
		}
		rt.p(o, rt.s(o), false);
	},

	// Mouse over a segment: the hover fill from it (none for Direction None).
	v: function (e) {
		var o = rt.g(e);
		if (o.dir == 'N') return;
		rt.p(o, rt.x(o, e.id.substring(o.crc.length + 1)), true);
	},

	// Mouse out of a segment or of the control: the selection again.
	u: function (e) {
		var o = rt.g(e);
		rt.p(o, rt.s(o), false);
	},

	uM: function (e) {
		rt.u(e);
	},

	// Click: the client hook, then a callback, a postback or a selection in the page.
	cl: function (e) {
		var o = rt.g(e), id = e.id.substring(o.crc.length + 1);
		rt.SegmentID = id;
		rt.SegmentValue = rt.val(o, rt.x(o, id));
		rt.SELSEGMENT_ID_LAST = cmn.GVs('ssin_', o.crc);
		rt.SELSEGMENT_VALUE_LAST = rt.cv(o);
		cmn.Run(o, o.ClClk, e);
		if (o.AtCB == 'true') {
			rt.cs(o, id, '');
			return;
		}
		cmn.SVs('ssin_', o.crc, id);
		rt.p(o, rt.x(o, id), false);
		if (o.AtPB == 'true') __doPostBack(o.uid, id);
	},

	// rt.CallTheServer('RatingID', 'segment id or empty', 'parameter'): the CallSrv callback that
	// raises OnSegmentClick and CallTheServer; the answer comes back in rt.Parameter and
	// ClientSideAfterCallBack.
	CallTheServer: function (ratingID, segmentID, param) {
		var o = rt.g(window['pxcry6Dgbs3dfTo' + ratingID]);
		rt.SELSEGMENT_ID_LAST = cmn.GVs('ssin_', o.crc);
		rt.SELSEGMENT_VALUE_LAST = rt.cv(o);
		rt.cs(o, segmentID || '', param == undefined ? '' : param);
	},

	cs: function (o, id, prm) {
		cmn.Clb(o, 'CallSrv', '&SgID=' + encodeURIComponent(cmn.EnV(id)) + '&Prm=' + encodeURIComponent(cmn.EnV(prm)) + cmn.VsArg('ssin_', o.crc), rt.r, o.crc);
	},

	// The callback answer: '&nbsp;#$RGJ795*<id>,<value>,<encoded parameter>' or an error text.
	r: function (res, crc) {
		var o = rt.g(crc), m = '#$RGJ795*', p = res.indexOf(m);
		if (p < 0) {
			if (o.wen == 'true') alert(res);
			return;
		}
		var t = res.substring(p + m.length), c1 = t.indexOf(','), c2 = t.indexOf(',', c1 + 1);
		var id = t.substring(0, c1);
		rt.Parameter = cmn.DeV(t.substring(c2 + 1));
		if (id != '') {
			cmn.SVs('ssin_', crc, id);
			rt.p(o, rt.x(o, id), false);
		}
		rt.SELSEGMENT_ID = cmn.GVs('ssin_', crc);
		rt.SELSEGMENT_VALUE = id != '' ? parseFloat(t.substring(c1 + 1, c2)) : rt.cv(o);
		cmn.Run(o, o.ClAfCB, o);
	}
};
