// SyleTo DataGrid client script: the global dg. The server writes the grid's frame (ids <C>_...),
// the state fields <name><C>_vs and the instance object <C>L; dg.i(C) fills and drives them.
// Functions a page may call itself (GridID is the server ID; empty means the grid used last):
//   dg.OpenFormForInsert(GridID), dg.OpenFormForUpdate(GridID, RowID), dg.SaveForm(), dg.CloseForm(),
//   dg.DeleteRow(GridID, RowID), dg.CallTheServer(GridID, RowID, ColumnName, CellValue, Parameter, After),
//   dg.CloseMenu(). After each callback the grid object holds CbCmd and CbPrm (the server's Parameter).
var dg = {
	Act: '',
	Frm: null,
	Mnu: null,
	MnuAC: '',
	MnRow: '',
	MnCol: '',
	St8: ['pn_', 'sci_', 'scld_', 'sri_', 'upri_', 'cws_', 'hscr_', 'vscr_', 'grws_', 'grht_', 'fltr_'],

	O: function (C) {
		var o = window[C + 'L'];
		if (o) o.C = C;
		return o;
	},
	// The instance for a server ID or a client id; the active grid when none is given.
	G: function (id) {
		var C = dg.Act;
		if (id != null && id != '') C = window['aXgbd67sbfq1c' + id] || id;
		return C ? dg.O(C) : null;
	},
	E: function (o, s) {
		return document.getElementById(o.C + '_' + s);
	},
	V: function (o, n) {
		return cmn.GVs(n, o.C);
	},
	SV: function (o, n, v) {
		cmn.SVs(n, o.C, String(v));
	},
	PB: function (o, a) {
		__doPostBack(o.uid, a);
	},
	St: function (o, m) {
		var e = dg.E(o, 'PgrStBrTd');
		if (e) e.innerHTML = m;
	},

	// Init: show the grid, build the current page, size it and set the bottom bar.
	i: function (C, n) {
		var o = dg.O(C), g = document.getElementById(C + '_GrDv'), l, k, cn;
		if (!o || !g) return;
		if (dg.Act == '') dg.Act = C;
		o.pn = parseInt(dg.V(o, 'pn_'), 10) || 1;
		o.PK = {};
		o.Nms = [];
		o.Edt = [];
		l = (o.ClmNms || '').split(',');
		for (k = 0; k < l.length; k++) {
			if (l[k] == '') continue;
			o.Nms.push(l[k].substring(0, l[k].lastIndexOf(':$')));
			o.Edt.push(l[k].substring(l[k].lastIndexOf(':$') + 2) == '1');
		}
		l = dg.V(o, 'cws_').replace(/'/g, '').split(',');
		o.W = [];
		for (k = 0; k < o.Nms.length; k++) o.W.push(parseInt(l[k], 10) || 100);
		g.style.visibility = 'visible';
		l = dg.E(o, 'GrRwDv');
		l.style.visibility = 'visible';
		l.style.position = 'relative';
		dg.Fill(o, o.Pg[o.pn] || '');
		dg.Ev(o);
		dg.Size(o);
		cn = dg.E(o, 'RwCnDv');
		cn.scrollLeft = parseInt(dg.V(o, 'hscr_'), 10) || 0;
		cn.scrollTop = parseInt(dg.V(o, 'vscr_'), 10) || 0;
		dg.Bar(o);
		dg.Flt(o);
		dg.SrtImg(o);
		if (o.RwSlPB == '1') dg.Show(o, dg.V(o, 'sri_'));
		cmn.Run(o, o.ClAfIn, o);
	},

	// Builds the rows table from page data: <tr id="C_rw<id>">{[class]{html}...}..., then the keys.
	Fill: function (o, d) {
		var tb = dg.E(o, 'RwTb'), p = d.indexOf('$$*45G##TSD'), l, k, s, q, j, c, e, tr, td, rid;
		if (p > -1) {
			l = d.substring(p + 11).split(';');
			for (k = 0; k < l.length; k++) {
				q = l[k].indexOf('=');
				if (q > 0) o.PK[l[k].substring(0, q)] = cmn.DeV(l[k].substring(q + 1));
			}
			d = d.substring(0, p);
		}
		while (tb.rows.length) tb.deleteRow(0);
		l = d.split('<tr id="');
		for (k = 1; k < l.length; k++) {
			s = l[k];
			q = s.indexOf('"');
			tr = tb.insertRow(-1);
			tr.id = s.substring(0, q);
			rid = tr.id.substring(o.C.length + 3);
			if (o['rc_' + rid]) tr.className = o['rc_' + rid];
			j = s.indexOf('{', q) + 1;
			while (j > 0 && j < s.length && s.charAt(j) != '}') {
				c = s.indexOf('{', j);
				e = s.indexOf('}', c);
				td = tr.insertCell(-1);
				if (c > j) td.className = s.substring(j, c);
				td.innerHTML = s.substring(c + 1, e).replace(/%5a/g, "'").replace(/%5b/g, '\\').replace(/%7b/g, '{').replace(/%7d/g, '}');
				j = e + 1;
			}
		}
		dg.Wd(o);
		if (o.FxCls) dg.Fxd(o);
		rid = dg.V(o, 'sri_');
		if (rid != '' && o.hsr == 'true') dg.Hl(o, rid, 'RowSelectedTR', true);
	},

	// Column widths (cws_) on the header, the rows and the summary.
	SetW: function (t, w, x) {
		var r, k, s = x || 0;
		if (!t) return;
		for (k = 0; k < w.length; k++) s += w[k];
		t.style.tableLayout = 'fixed';
		t.style.width = s + 'px';
		r = t.rows[0];
		if (!r) return;
		for (k = 0; k < r.cells.length; k++) {
			r.cells[k].style.boxSizing = 'border-box';
			r.cells[k].style.width = (k < w.length ? w[k] : x) + 'px';
		}
		if (!x && t.offsetWidth > s) {
			k = t.offsetWidth - s;
			r.cells[r.cells.length - 1].style.width = (w[w.length - 1] - k) + 'px';
			t.style.width = (s - k) + 'px';
		}
	},
	Wd: function (o) {
		dg.SetW(dg.E(o, 'HdTb'), o.W, 100);
		dg.SetW(dg.E(o, 'RwTb'), o.W, 0);
		dg.SetW(dg.E(o, 'RwSumTb'), o.W, 0);
		if (o.FxCls) dg.SetW(dg.E(o, 'HdTbFxd'), o.W.slice(0, o.FxCls), 0);
	},

	// The fixed columns: a copy of their cells over the left side of the rows.
	Fxd: function (o) {
		var d = dg.E(o, 'RwDvFxd'), t = dg.E(o, 'RwTb'), h = dg.E(o, 'HdDvFxd'), cn = dg.E(o, 'RwCnDv'), f, r, k, j;
		if (!d) return;
		f = document.createElement('table');
		f.className = t.className;
		f.cellPadding = 0;
		f.cellSpacing = 0;
		for (k = 0; k < t.rows.length; k++) {
			r = f.insertRow(-1);
			r.id = 'fx_' + t.rows[k].id;
			r.className = t.rows[k].className;
			for (j = 0; j < o.FxCls && j < t.rows[k].cells.length; j++) r.appendChild(t.rows[k].cells[j].cloneNode(true));
		}
		d.innerHTML = '';
		d.appendChild(f);
		dg.SetW(f, o.W.slice(0, o.FxCls), 0);
		d.style.width = f.style.width;
		d.style.left = '0px';
		d.style.top = cn.offsetTop + 'px';
		d.style.height = cn.clientHeight + 'px';
		f.style.marginTop = -cn.scrollTop + 'px';
		d.style.opacity = (o.FxClsOpc || 100) / 100;
		if (h) {
			h.style.left = '0px';
			h.style.top = dg.E(o, 'HdDv').offsetTop + 'px';
		}
	},

	// Sizes the rows area from the grid size (grws_, grht_) or, with AutoResize, from the rows
	// (room for a scrollbar only in the direction that is not resized: with both, none is left).
	Size: function (o) {
		var g = dg.E(o, 'GrDv'), rd = dg.E(o, 'GrRwDv'), hd = dg.E(o, 'HdDv'), cn = dg.E(o, 'RwCnDv'), bb = dg.E(o, 'BtmBr'), sm = dg.E(o, 'RwSumDv'), t = dg.E(o, 'RwTb');
		var H = parseInt(dg.V(o, 'grht_'), 10) || g.offsetHeight, W = parseInt(dg.V(o, 'grws_'), 10) || g.offsetWidth;
		var a = o.aursz || '', bh = bb ? bb.offsetHeight : 0, sh = sm ? sm.offsetHeight : 0, hh = hd.offsetHeight, ch, k, s = 0;
		ch = H - bh - hh - sh - 2;
		if (a.indexOf('h') > -1) {
			ch = t.offsetHeight + (a == 'wh' ? 0 : cn.offsetHeight - cn.clientHeight);
			H = ch + bh + hh + sh + 2;
		}
		if (ch < 10) ch = 10;
		cn.style.height = ch + 'px';
		if (a.indexOf('w') > -1) {
			for (k = 0; k < o.W.length; k++) s += o.W[k];
			W = s + (a == 'wh' ? 0 : cn.offsetWidth - cn.clientWidth) + 2;
		}
		g.style.width = W + 'px';
		g.style.height = H + 'px';
		rd.style.width = W + 'px';
		rd.style.height = (hh + ch + sh) + 'px';
		if (sm) {
			sm.style.left = '0px';
			sm.style.top = (hh + ch) + 'px';
			sm.style.width = cn.clientWidth + 'px';
		}
		if (o.FxCls) dg.Fxd(o);
	},

	// Bottom bar: page and rows texts, page button states, status text.
	Bar: function (o, m) {
		var n = o.rwsit, pc = Math.max(1, Math.ceil(n / o.rwsop)), pn = o.pn, f = n ? (pn - 1) * o.rwsop + 1 : 0, e;
		o.pc = pc;
		e = dg.E(o, 'PgrPgsTd');
		if (e) e.innerHTML = o.ppgps.replace(/\$PageNumber\$/g, pn).replace(/\$PagesInTotal\$/g, pc);
		e = dg.E(o, 'PgrItsTd');
		if (e) e.innerHTML = o.ppgits.replace(/\$ItemFirst\$/g, f).replace(/\$ItemLast\$/g, Math.min(pn * o.rwsop, n)).replace(/\$ItemsInTotal\$/g, n);
		dg.Btn(o, 'PgF', pn > 1);
		dg.Btn(o, 'PgP', pn > 1);
		dg.Btn(o, 'PgN', pn < pc);
		dg.Btn(o, 'PgL', pn < pc);
		dg.St(o, m || (n ? o.MsgRd : o.MsgNR));
	},
	Btn: function (o, k, on) {
		var e = dg.E(o, k);
		if (!e) return;
		e.dgk = on ? k : k + 'd';
		if (o[e.dgk]) e.src = o[e.dgk].src;
	},
	// The filter button: no filter, on, or off ('-' before the expression).
	Flt: function (o) {
		var f = dg.V(o, 'fltr_'), e = dg.E(o, 'RwFltr'), td = dg.E(o, 'RwFltrTD'), k = 'RwFltDs', t = o.MsgFltNo;
		o.RwFltEn = f != '';
		if (f != '') {
			k = f.charAt(0) == '-' ? 'RwFltOf' : 'RwFltOn';
			t = f.charAt(0) == '-' ? o.MsgFltOFF : o.MsgFltON;
		}
		if (e) {
			e.dgk = k;
			if (o[k]) e.src = o[k].src;
			e.title = e.alt = t;
		}
		if (td) td.title = t;
	},
	// The sort image in the header of the sorted column (sci_).
	SrtImg: function (o) {
		var s = dg.V(o, 'sci_'), l = document.querySelectorAll('img.dgSrt'), k, td, im;
		for (k = 0; k < l.length; k++) if (l[k].id.indexOf(o.C) == 0) l[k].parentNode.removeChild(l[k]);
		if (s == '') return;
		td = [document.getElementById(s.replace('-', '')), document.getElementById('fx_' + s.replace('-', ''))];
		for (k = 0; k < 2; k++) {
			if (!td[k]) continue;
			im = document.createElement('img');
			im.id = o.C + '_SrtImg' + k;
			im.className = 'dgSrt';
			im.src = (s.charAt(0) == '-' ? o.SortDesc : o.SortAsc).src;
			im.width = o.SortImgWidth;
			im.height = o.SortImgHeight;
			td[k].firstChild.appendChild(im);
		}
	},

	// A callback with the state fields (ov overrides some of them); ok(result) on success.
	Cb: function (o, cmd, args, ok, m, ov) {
		var a = args || '', k, n;
		ov = ov || {};
		for (k = 0; k < dg.St8.length; k++) {
			n = dg.St8[k];
			a += '&' + n + o.C + '_vs=' + encodeURIComponent(n in ov ? ov[n] : dg.V(o, n));
		}
		dg.St(o, (window.zcc46jhssgd54ffggesh4 || '') + (m || o.MsgLd));
		cmn.Clb(o, cmd, a, function (r) {
			o.CbCmd = cmd;
			o.CbPrm = '';
			if (r.indexOf('Error!') == 0) {
				if (o.wen == 'true') alert(r);
				dg.St(o, o.MsgRd);
			} else {
				try { ok(r); } catch (e) { if (o.wen == 'true') alert(e.message); }
			}
			cmn.Run(o, o.ClAfCB, o);
		}, null);
	},
	// GetPage: page pn (or the page of row sri), then select that row; fn runs after.
	Ld: function (o, pn, sri, ov, fn) {
		ov = ov || {};
		ov.pn_ = pn;
		ov.sri_ = sri || '';
		dg.Cb(o, 'GetPage', '', function (r) {
			var s = '%W6%98*13', p = r.lastIndexOf(s), f = r.substring(p + s.length).split(',');
			o.pn = parseInt(f[0], 10) || 1;
			o.rwsit = parseInt(f[1], 10) || 0;
			o.CbPrm = cmn.DeV(f[2] || '');
			dg.SV(o, 'pn_', o.pn);
			dg.Fill(o, r.substring(0, p));
			dg.E(o, 'RwCnDv').scrollTop = 0;
			if ((o.aursz || '') != '') dg.Size(o);
			dg.Bar(o);
			dg.SrtImg(o);
			if (sri) {
				dg.Sel(o, sri);
				dg.Show(o, sri);
			}
			if (fn) fn();
		}, null, ov);
	},

	// Paging from the bottom bar: Fp, Pp, Np, Lp.
	nvtp: function (c) {
		var o = dg.G(), n;
		if (!o) return;
		n = c == 'Fp' ? 1 : c == 'Pp' ? o.pn - 1 : c == 'Np' ? o.pn + 1 : o.pc;
		if (n < 1 || n > o.pc || n == o.pn) return;
		dg.SV(o, 'pn_', n);
		if (o.MoD == 'pb') {
			cmn.Run(o, o.ClPg, o);
			dg.PB(o, 'PgNm6vbvwoghers6df_' + n);
			return;
		}
		dg.Ld(o, n, '', null, function () { cmn.Run(o, o.ClPg, o); });
	},
	// Header click: sort by the column, ascending first, then toggling; back to page 1.
	srtc: function (td, n) {
		var id = td.id.replace(/^fx_/, ''), C = id.substring(0, id.indexOf('_')), o = dg.O(C), s;
		if (!o || o.NoSrt) return;
		dg.Act = C;
		if (o.cnsrt.indexOf(',' + id.substring(C.length + 1) + ',') > -1) return;
		s = dg.V(o, 'sci_') == id ? '-' + id : id;
		dg.SV(o, 'sci_', s);
		dg.SV(o, 'pn_', 1);
		if (o.MoD == 'pb') {
			dg.SV(o, 'scld_', 1);
			dg.PB(o, 'SrtCl9xnbboe342fjssvsd_' + document.getElementById(id).cellIndex);
			return;
		}
		dg.Ld(o, 1, '', { scld_: s.charAt(0) == '-' ? '2' : '1' });
	},
	// Header mouseout.
	uh: function (td) {
		var C = td.id.replace(/^fx_/, ''), o = dg.O(C.substring(0, C.indexOf('_')));
		td.style.cursor = '';
		if (o) td.classList.remove(o.ccp + 'HeaderOverTD');
	},
	ActDctFlt: function () {
		var o = dg.G(), f;
		if (!o) return;
		f = dg.V(o, 'fltr_');
		if (f == '') return;
		dg.SV(o, 'fltr_', f.charAt(0) == '-' ? f.substring(1) : '-' + f);
		dg.SV(o, 'pn_', 1);
		dg.Flt(o);
		if (o.MoD == 'pb') dg.PB(o, '');
		else dg.Ld(o, 1, '');
	},

	// Bottom-bar image hover; it also marks the grid whose bar is used.
	MvPgBt: function (img) {
		var e = img, o, k;
		while (e && !(e.id && /_BtmBr$/.test(e.id))) e = e.parentNode;
		if (!e) return;
		dg.Act = e.id.substring(0, e.id.length - 6);
		o = dg.O(dg.Act);
		k = dg.Key(o, img);
		if (o[k + 'o']) img.src = o[k + 'o'].src;
	},
	OuPgBt: function (img) {
		var o = dg.G(), k;
		if (!o) return;
		k = dg.Key(o, img);
		if (o[k]) img.src = o[k].src;
	},
	Key: function (o, img) {
		return img.dgk || (img.id.indexOf(o.C + '_') == 0 ? img.id.substring(o.C.length + 1) : img.id);
	},

	// Export: a postback in PostBack mode, else a GET into a hidden frame with the current state.
	GetXLS: function (p) { dg.Exp('GetXLS', 'XLSre673ngbspiiyer5_', p); },
	GetHTML: function (p) { dg.Exp('GetHTML', 'HTMxcrdw2870nmfgr_', p); },
	GetCUSTOM: function (p) { dg.Exp('GetCUSTOM', 'CUSTzojwavdf56525dby_', p); },
	Exp: function (cmd, pre, p) {
		var o = dg.G(), u, f, k;
		if (!o) return;
		p = p || '';
		if (o.MoD == 'pb') {
			dg.PB(o, pre + p);
			return;
		}
		u = location.pathname + '?' + (o.qstr ? o.qstr + '&' : '') + 'G88F2414E152CE04F=' + cmd + '&CID=' + o.C + '&Prm=' + encodeURIComponent(p);
		for (k = 0; k < dg.St8.length; k++) u += cmn.VsArg(dg.St8[k], o.C);
		f = document.getElementById(o.C + '_ExpFr');
		if (!f) {
			f = document.createElement('iframe');
			f.id = o.C + '_ExpFr';
			f.style.display = 'none';
			document.body.appendChild(f);
		}
		f.src = u;
	},

	// Events of the rows, the header and the scrolling area.
	Ev: function (o) {
		var r = function (e) { dg.RwEv(o, e); }, h = function (e) { dg.HdEv(o, e); }, l = ['mouseover', 'mouseout', 'click', 'dblclick', 'contextmenu'], k, cn = dg.E(o, 'RwCnDv');
		for (k = 0; k < l.length; k++) {
			cmn.AddEv(dg.E(o, 'RwDv'), l[k], r);
			if (dg.E(o, 'RwDvFxd')) cmn.AddEv(dg.E(o, 'RwDvFxd'), l[k], r);
		}
		l = [dg.E(o, 'HdDv'), dg.E(o, 'HdDvFxd')];
		for (k = 0; k < 2; k++) {
			if (!l[k]) continue;
			cmn.AddEv(l[k], 'mousemove', h);
			cmn.AddEv(l[k], 'mousedown', h);
			cmn.AddEv(l[k], 'contextmenu', h);
		}
		cmn.AddEv(cn, 'scroll', function () {
			var s = dg.E(o, 'RwSumDv'), f = dg.E(o, 'RwDvFxd');
			dg.E(o, 'HdDv').scrollLeft = cn.scrollLeft;
			if (s) s.scrollLeft = cn.scrollLeft;
			if (f && f.firstChild) f.firstChild.style.marginTop = -cn.scrollTop + 'px';
			dg.SV(o, 'hscr_', cn.scrollLeft);
			dg.SV(o, 'vscr_', cn.scrollTop);
		});
		if (!dg.DocEv) {
			dg.DocEv = true;
			cmn.AddEv(document, 'click', function () { if (dg.MnuAC == 'true') dg.CloseMenu(); });
		}
	},
	RwEv: function (o, ev) {
		var tr = ev.target, td = null, t = ev.type, rid, r;
		if (o.EdC && o.EdC.td.contains(ev.target)) return;
		while (tr && !(tr.tagName == 'TR' && tr.id && tr.id.replace(/^fx_/, '').indexOf(o.C + '_rw') == 0)) {
			td = tr;
			tr = tr.parentNode;
		}
		if (!tr) return;
		rid = tr.id.substring(tr.id.indexOf('_rw') + 3);
		dg.Act = o.C;
		if (t == 'mouseover' || t == 'mouseout') {
			if (o.hhr == 'true') dg.Hl(o, rid, 'RowHoverTR', t == 'mouseover');
			return;
		}
		if (t == 'contextmenu') {
			if (o.RgClSl == '1') dg.Sel(o, rid);
			dg.MnRow = rid;
			dg.Menu(o, 'CnxMnRws', ev, o.ClOnCMr, o.CnMnRwAC, o.CnMnRwZi, tr);
			return;
		}
		if (t == 'click') {
			if (td && td.tagName == 'TD' && tr.id.indexOf('fx_') != 0 && dg.V(o, 'sri_') === rid && o.Edt[td.cellIndex] && ev.detail < 2) {
				dg.EdCl(o, td, rid);
				return;
			}
			dg.Sel(o, rid);
			r = cmn.Run(o, o.ClRwClk, tr);
			if (r !== false && o.AtPBClRw == 'true') dg.PB(o, 'RwCl4sg23bvvcaof_' + rid + (typeof r == 'string' && r != '' ? '_' + r : ''));
		}
		if (t == 'dblclick') {
			r = cmn.Run(o, o.ClDblClRw, tr);
			if (r !== false && o.AtPBDblClRw == 'true') dg.PB(o, 'RwCl4sg23bvvcaof_' + rid + (typeof r == 'string' && r != '' ? '_' + r : ''));
		}
	},
	// Row highlight classes on the row and its fixed-column copy.
	Hl: function (o, rid, c, on) {
		var a = [document.getElementById(o.C + '_rw' + rid), document.getElementById('fx_' + o.C + '_rw' + rid)], k;
		for (k = 0; k < 2; k++) if (a[k]) a[k].classList.toggle(o.ccp + c, on);
	},
	Sel: function (o, rid) {
		dg.Hl(o, dg.V(o, 'sri_'), 'RowSelectedTR', false);
		dg.SV(o, 'sri_', rid);
		if (o.hsr == 'true') dg.Hl(o, rid, 'RowSelectedTR', true);
	},
	// Scrolls the row into the visible part of the rows area.
	Show: function (o, rid) {
		var tr = document.getElementById(o.C + '_rw' + rid), cn = dg.E(o, 'RwCnDv');
		if (!tr) return;
		if (tr.offsetTop < cn.scrollTop || tr.offsetTop + tr.offsetHeight > cn.scrollTop + cn.clientHeight) cn.scrollTop = tr.offsetTop;
	},

	// Header: column resize at a cell's right edge, hover class, context menu.
	HdEv: function (o, ev) {
		var td = ev.target, r, near;
		while (td && td.tagName != 'TD') td = td.parentNode;
		if (!td || !td.id) return;
		dg.Act = o.C;
		if (ev.type == 'contextmenu') {
			dg.MnCol = o.Nms[document.getElementById(td.id.replace(/^fx_/, '')).cellIndex];
			dg.Menu(o, 'CnxMnHdr', ev, o.ClOnCMh, o.CnMnHdAC, o.CnMnHdZi, td);
			return;
		}
		r = td.getBoundingClientRect();
		near = td.id.indexOf('fx_') != 0 && r.right - ev.clientX < 5 && o.cnrsz.indexOf(',' + td.id.substring(o.C.length + 1) + ',') < 0;
		if (ev.type == 'mousemove') {
			td.style.cursor = near ? 'col-resize' : '';
			td.classList.add(o.ccp + 'HeaderOverTD');
		} else if (near) {
			dg.Rsz(o, td, ev);
		}
	},
	Rsz: function (o, td, ev) {
		var rc = dg.E(o, 'RcDv'), rd = dg.E(o, 'GrRwDv'), x0 = ev.clientX, k = td.cellIndex, w0 = o.W[k], b = rd.getBoundingClientRect(), mv, up;
		ev.preventDefault();
		o.NoSrt = true;
		rc.style.top = '0px';
		rc.style.height = rd.offsetHeight + 'px';
		rc.style.left = (x0 - b.left) + 'px';
		rc.style.visibility = 'visible';
		mv = function (e) { rc.style.left = (e.clientX - b.left) + 'px'; };
		up = function (e) {
			document.removeEventListener('mousemove', mv, false);
			document.removeEventListener('mouseup', up, false);
			rc.style.visibility = 'hidden';
			o.W[k] = Math.max(12, Math.min(1024, w0 + e.clientX - x0));
			dg.SV(o, 'cws_', "'" + o.W.join("','") + "'");
			dg.Wd(o);
			dg.Size(o);
			setTimeout(function () { o.NoSrt = false; }, 0);
		};
		cmn.AddEv(document, 'mousemove', mv);
		cmn.AddEv(document, 'mouseup', up);
	},

	// Context menus: the DIV <C>_CnxMnHdr or <C>_CnxMnRws at the mouse, after the page's code.
	Menu: function (o, k, ev, code, ac, zi, el) {
		var m = dg.E(o, k);
		if (!m) return;
		ev.preventDefault();
		if (cmn.Run(o, code, el) === false) return;
		dg.CloseMenu();
		m.style.left = ev.pageX + 'px';
		m.style.top = ev.pageY + 'px';
		m.style.zIndex = zi;
		m.style.visibility = 'visible';
		dg.Mnu = m;
		dg.MnuAC = ac;
	},
	CloseMenu: function () {
		if (dg.Mnu) dg.Mnu.style.visibility = 'hidden';
		dg.Mnu = null;
		dg.MnuAC = '';
	},
	CnMnItmOver: function (td) {
		td.classList.add(td.className.split(' ')[0].replace('ContextMenuItemTD', 'ContextMenuItemOverTD'));
	},
	CnMnItmOut: function (td) {
		td.classList.remove(td.className.split(' ')[0].replace('ContextMenuItemTD', 'ContextMenuItemOverTD'));
	},

	// The edit form (GetEdFrm), placed by EFInP/EFUpP: 1 centre of the screen, 2 below the row,
	// 3 grid's top left, 4 screen's top left, 5 centre of the grid.
	OpenFormForInsert: function (id) {
		var o = dg.G(id);
		if (o) dg.Form(o, '');
	},
	OpenFormForUpdate: function (id, rid) {
		var o = dg.G(id);
		if (!o) return;
		rid = rid == null ? dg.V(o, 'sri_') : String(rid);
		if (rid != '') dg.Form(o, rid);
	},
	Form: function (o, rid) {
		dg.CloseForm();
		dg.Cb(o, 'GetEdFrm', '&RID=' + encodeURIComponent(rid), function (r) {
			var d = document.createElement('div'), g = dg.E(o, 'GrDv').getBoundingClientRect(), sx = window.pageXOffset, sy = window.pageYOffset, tr, x, y;
			var pos = rid == '' ? o.EFInP : o.EFUpP;
			d.id = o.C + '_EdFrm';
			d.className = o.ccp + 'EditFormDIV';
			d.style.position = 'absolute';
			d.style.zIndex = o.zInd + 60;
			d.innerHTML = r.substring(0, r.lastIndexOf('WW6D98*17'));
			(document.forms[0] || document.body).appendChild(d);
			dg.Frm = { o: o, rid: rid, el: d };
			tr = document.getElementById(o.C + '_rw' + (rid == '' ? dg.V(o, 'sri_') : rid));
			x = sx + (window.innerWidth - d.offsetWidth) / 2;
			y = sy + (window.innerHeight - d.offsetHeight) / 2;
			if (pos == 2 && tr) {
				x = g.left + sx;
				y = tr.getBoundingClientRect().bottom + sy;
			} else if (pos == 2 || pos == 3) {
				x = g.left + sx;
				y = g.top + sy;
			} else if (pos == 4) {
				x = sx;
				y = sy;
			} else if (pos == 5) {
				x = g.left + sx + (g.width - d.offsetWidth) / 2;
				y = g.top + sy + (g.height - d.offsetHeight) / 2;
			}
			d.style.left = Math.max(0, x) + 'px';
			d.style.top = Math.max(0, y) + 'px';
			dg.St(o, o.MsgRd);
		});
	},
	// Saves the open form: InsRow or UpdRow with x<id>=value per field, then shows the row.
	SaveForm: function () {
		var F = dg.Frm, o, ins, c, a = '', l, k, e;
		if (!F) return;
		o = F.o;
		ins = F.rid == '';
		c = ins ? o.cnfIns : o.cnfUpd;
		if (c && !confirm(c)) return;
		if (!ins) dg.SV(o, 'upri_', F.rid);
		if (o.MoD == 'pb') {
			dg.PB(o, ins ? 'RwIns29cgsyjvcxxgsru864g_x' : 'RwUpd58gggvxrwte697k_' + F.rid);
			return;
		}
		l = F.el.querySelectorAll('input,select,textarea');
		for (k = 0; k < l.length; k++) {
			e = l[k];
			if (!e.id || /^(button|submit|reset|image)$/i.test(e.type)) continue;
			a += '&x' + e.id + '=' + encodeURIComponent(/^(checkbox|radio)$/i.test(e.type) ? (e.checked ? 'on' : '') : e.value);
		}
		dg.Cb(o, ins ? 'InsRow' : 'UpdRow', a, function (r) {
			var s = ins ? '*FG%TT*19' : '#R9DWQ%S8', f = r.substring(r.lastIndexOf(s) + s.length).split(',');
			o.CbPrm = cmn.DeV(f[1] || '');
			dg.CloseForm();
			setTimeout(function () { dg.Ld(o, o.pn, f[0]); }, 0);
		}, ins ? o.MsgIns : o.MsgUpd);
	},
	CloseForm: function () {
		if (dg.Frm) dg.Frm.el.parentNode.removeChild(dg.Frm.el);
		dg.Frm = null;
	},
	// Deletes the row (the selected one by default): DelRow with upri_, then reloads the page.
	DeleteRow: function (id, rid) {
		var o = dg.G(id);
		if (!o) return;
		rid = rid == null ? dg.V(o, 'sri_') : String(rid);
		if (rid == '' || (o.cnfDlt && !confirm(o.cnfDlt))) return;
		dg.SV(o, 'upri_', rid);
		if (o.MoD == 'pb') {
			dg.PB(o, 'RwDl23mnndytbxs5ye_' + rid);
			return;
		}
		dg.Cb(o, 'DelRow', '', function (r) {
			var s = 'TY9%SM$#D', f = r.substring(r.lastIndexOf(s) + s.length).split(',');
			o.CbPrm = cmn.DeV(f[1] || '');
			if (dg.V(o, 'sri_') == rid) dg.SV(o, 'sri_', '');
			setTimeout(function () { dg.Ld(o, o.pn, ''); }, 0);
		}, o.MsgDel);
	},

	// In-place editing: a click on an editable cell of the selected row opens an input (the second
	// click of a double-click does not: that is the row's dblclick); Enter or leaving it saves
	// (UpdCell, after ClientSideBeforeCellUpdate), Esc cancels.
	EdCl: function (o, td, rid) {
		var n = document.createElement('input');
		o.EdC = { td: td, rid: rid, old: td.innerHTML, v: td.textContent, col: o.Nms[td.cellIndex] };
		td.classList.add(o.ccp + 'CellEditTD');
		n.type = 'text';
		n.value = o.EdC.v;
		n.style.width = '100%';
		n.style.boxSizing = 'border-box';
		td.innerHTML = '';
		td.appendChild(n);
		cmn.AddEv(n, 'keydown', function (e) {
			if (e.keyCode == 13) {
				e.preventDefault();
				dg.EdEnd(o, true);
			}
			if (e.keyCode == 27) dg.EdEnd(o, false);
		});
		cmn.AddEv(n, 'blur', function () { dg.EdEnd(o, true); });
		n.focus();
		n.select();
	},
	EdEnd: function (o, save) {
		var E = o.EdC, v, rid, a;
		if (!E) return;
		o.EdC = null;
		v = E.td.firstChild.value;
		E.td.classList.remove(o.ccp + 'CellEditTD');
		o.EdV = { RowID: E.rid, Column: E.col, Value: v };
		if (!save || v == E.v || cmn.Run(o, o.BfClUpd, E.td) === false) {
			E.td.innerHTML = E.old;
			return;
		}
		E.td.textContent = v;
		rid = o.PK[E.rid] != null ? o.PK[E.rid] : E.rid;
		if (o.MoD == 'pb') {
			dg.PB(o, 'ClVlCh53gft523nf375gf_' + cmn.EnV(rid) + ';' + cmn.EnV(E.col) + ';' + encodeURIComponent(cmn.EnV(v)));
			return;
		}
		a = '&RID=' + encodeURIComponent(cmn.EnV(rid)) + '&ClmNm=' + encodeURIComponent(cmn.EnV(E.col)) + '&ClVl=' + encodeURIComponent(cmn.EnV(v));
		dg.Cb(o, 'UpdCell', a, function (r) {
			var s = 'O4*ER10ZA', p = r.indexOf(s);
			if (p > -1) o.CbPrm = cmn.DeV(r.substring(p + s.length));
			dg.St(o, o.MsgRd);
		}, o.MsgUpd);
	},

	// The server event CallTheServer (CallSrv): every argument is optional; After is a function
	// or code run with the returned Parameter (also in CbPrm).
	CallTheServer: function (id, rid, col, val, prm, fn) {
		var o = dg.G(id), e = function (v) { return v == null ? '' : cmn.EnV(v); }, a;
		if (!o) return;
		rid = rid == null ? '' : String(rid);
		if (o.PK[rid] != null) rid = o.PK[rid];
		if (o.MoD == 'pb') {
			dg.PB(o, 'SlVlCh53bir523nf45bv_' + e(rid) + ';' + e(col) + ';' + e(val) + ';' + e(prm));
			return;
		}
		a = '&RID=' + encodeURIComponent(e(rid)) + '&ClmNm=' + encodeURIComponent(e(col)) + '&ClVl=' + encodeURIComponent(e(val)) + '&Prm=' + encodeURIComponent(e(prm));
		dg.Cb(o, 'CallSrv', a, function (r) {
			var s = '#$AXM591*';
			o.CbPrm = cmn.DeV(r.substring(r.indexOf(s) + s.length));
			dg.St(o, o.MsgRd);
			if (typeof fn == 'function') fn.call(o, o.CbPrm);
			else cmn.Run(o, fn, o);
		}, o.MsgPrc);
	}
};
